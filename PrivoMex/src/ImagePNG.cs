/*
 * Places a bitmap picture on a page as a static item. Each picture has a row in the shared
 * StaticImageTable, linked through Parent_ID to the item's StaticItemRow and naming a file in the
 * project folder. Each instance keeps the picture in memory, either loaded from that file or
 * chosen through a button in the properties grid, which also saves it there under a .png name. The
 * picture's size gives the item's bounds. Clear must be called before a new record is created.
 */
using System;
using System.IO;
using System.Drawing;
using System.Windows.Forms;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
    public class ImagePNG : StaticItem
    {
        #region Поля и свойства

        public static StaticImageDataTable StaticImageTable;
        protected StaticImageRow data;

        private Button lp;
        private Bitmap image;

        #endregion Поля и свойства

        #region Конструкторы и деструкторы

        //Инициализация
        public static void Clear()
        {
            StaticImageTable = new StaticImageDataTable();
        }

        //Конструктор существующей записи
        public ImagePNG(MainPage p, StaticItemRow sir, StaticImageRow simr)
            : base(p, sir)
        {
            data = simr;

            //Если файл не существует, то будет исключение
            try
            {
                // The file's bitmap is copied and the original disposed so GDI+ does not keep the
                // file locked. This lets the button handler later delete or overwrite that file.
                var bufImage = new Bitmap(Project.ProjectFolder + data.Name);
                image = new Bitmap(bufImage);
                bufImage.Dispose();
            }
            catch (Exception)
            {
                // A missing or unreadable file leaves image null, which gives a zero-size Bound
                // and nothing to draw.
                image = null;
            }
        }

        //Конструктор новой записи
        public ImagePNG(MainPage p, Int16 x, Int16 y, byte ind):
            base(p, "Image", StaticItemType.Image, x, y, ind)
        {
            // The new row starts with an empty file name and is linked to the StaticItemRow that
            // the base constructor created.
            data = StaticImageTable.NewStaticImageRow();

            image = null;
            data.Name = "";
            data.Parent_ID = si_data.ID;
            StaticImageTable.AddStaticImageRow(data);
        }

        #endregion Конструкторы и деструкторы

        #region Вспомогательные функции

        public override void Remove()
        {
            StaticImageTable.RemoveStaticImageRow(data);
            base.Remove();
        }

        public override StaticItem Copy(int parent_id)
        {
            // NewRow supplies a fresh ID, which is saved while every column is copied over, then
            // put back, and the copy is attached to the new parent. The rows are not added to
            // their tables here.
            StaticItemRow sir = si_data.Table.NewRow() as StaticItemRow;
            int id = sir.ID;
            sir.ItemArray = si_data.ItemArray.Clone() as Object[];
            sir.ID = id;
            sir.Parent_ID = parent_id;

            // The image row is copied the same way and linked to the copied item row's ID. The new
            // instance then reloads the picture from the same file.
            StaticImageRow simr = data.Table.NewRow() as StaticImageRow;
            id = simr.ID;
            simr.ItemArray = data.ItemArray.Clone() as Object[];
            simr.ID = id;
            simr.Parent_ID = sir.ID;

            ImagePNG nImagePNG = new ImagePNG(Parent, sir, simr);
            image = nImagePNG.image;
            
            return nImagePNG;
        }

        public override void Insert(MainPage parent)
        {
            // Re-adds the row that Remove took out of the table, before the base class restores
            // the item.
            StaticImageTable.AddStaticImageRow(data);
            base.Insert(parent);
        }

        #endregion Вспомогательные функции

        #region Переопределенные методы

        //Переопределенные SET и GET
        public override Int16 X
        {
            get { return si_data.X; }
            set { si_data.X = value; }
        }

        public override Int16 Y
        {
            get { return si_data.Y; }
            set { si_data.Y = value; }
        }

        public override Rectangle Bound
        {
            get
            {
                // With no picture, the bounds collapse to a zero-size rectangle at the item's
                // position.
                var bounds = new Rectangle(X, Y, 0, 0);

                //Проверка на отсутствие картинки
                if (image != null)
                {
                    bounds.Width = image.Width;
                    bounds.Height = image.Height;
                }

                return bounds;
            }
        }

        // показывается при выборе картинки в меню настройки
        public override void AddProperties(DataGridView dg)
        {
            //    0      1
            //Image   |___|
            base.AddProperties(dg);
            dataGridView.Rows.Add(new object[] { "Image", 0 });

            //Кнопка
            lp = new Button();
            // DataGridView_ColumnWidthChanged lays this button over the value cell of grid row 3
            // and moves it there again whenever columns resize.
            lp.Text = "Set Image";
            dataGridView.Controls.Add(lp);
            lp.Click += pointsButton_Click;

            // Clearing init lets the width handler run. Calling it directly with null arguments
            // places the button right away.
            init = false;
            DataGridView_ColumnWidthChanged(null, null);
        }

        //Обработка кнопки выбора картинки
        private void pointsButton_Click(object sender, EventArgs e)
        {
            //Открытие диалога
            var form = new OpenFileDialog();
            form.Filter = "Image Files(*.jpg;*.bmp;*.gif;*.png)|*.jpg;*.bmp;*.gif;*.png";
            form.InitialDirectory = Environment.CurrentDirectory;

            if (form.ShowDialog(dataGridView) == DialogResult.OK)
            {
                //Сохранение выбранной картинки
                var bufImage = new Bitmap(form.FileName);
                image = new Bitmap(bufImage);
                bufImage.Dispose();

                //Удаление предыдущего расширения
                string fName = Path.GetFileName(form.FileName);
                // The extension is swapped for .png, so photo.jpg becomes photo.png. The dialog
                // filter ensures the name contains a dot.
                fName = fName.Substring(0, fName.LastIndexOf('.'));
                fName = fName + ".png";

                //Удаляю старый файл если он с таким же именем
                if (File.Exists(Project.ProjectFolder + fName))
                {
                    File.Delete(Project.ProjectFolder + fName);
                }

                //Сохраняем в файл
                image.Save(Project.ProjectFolder + fName);

                //Запись имени в таблицу
                data.Name = fName;

                //Обновление вида и положения элемента. Элемент появится/заново переместится
                Parent.UpdateSelectionArea();

                //Запоминание текущей директории
                Environment.CurrentDirectory = Path.GetDirectoryName(form.FileName);
            }

            form.Dispose();
        }

        public override void DataGridView_ColumnWidthChanged(object sender, DataGridViewColumnEventArgs e)
        {
            //Изменение положения/размера кнопки при изменении размера выводимой зоны
            if (!init)
            {
                lp.Location = dataGridView.GetCellDisplayRectangle(1, 3, false).Location;
                lp.Size = dataGridView.GetCellDisplayRectangle(1, 3, false).Size;
            }
        }

        public override void Paint(Graphics g)
        {
            base.Paint(g);

            if (image != null)
            {
                // The picture is drawn at its natural size, matching the rectangle that Bound
                // reports for hit tests and the selection frame.
                g.DrawImage(image, X, Y);
            }
        }

        #endregion Переопределенные методы
    }
}

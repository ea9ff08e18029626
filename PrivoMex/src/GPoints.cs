/*
 * Keeps all points in one shared static table. Each row is tagged with the Parent_ID of the item
 * that owns it, so an owner's point list is read, replaced or copied by filtering that table on
 * the ID. Clear must run before any other method, because PointTable starts out null.
 */
using System;
using System.Collections;
using System.Drawing;
using static PrivoMex.XML.CtrlMain;

namespace PrivoMex
{
    public class GPoints
    {
        #region Поля и свойства

        public static PointDataTable PointTable;

        #endregion Поля и свойства

        #region Глобальный конструктор и сериализатор-десериализатор

        public static void Clear()
        {
            PointTable = new PointDataTable();
        }

        #endregion Глобальный конструктор и сериализатор-десериализатор

        #region Вспомогательные методы и свойства

        public static void CreatePoint(Int16 x, Int16 y, int parent_id)
        {
            var r = PointTable.NewPointRow();
            r.X = x;
            r.Y = y;
            r.Parent_ID = parent_id;
            PointTable.AddPointRow(r);
        }

        public static ArrayList GetPoints(int parent_id)
        {
            var points = new ArrayList();

            foreach (PointRow r in PointTable.Rows)
            {
                if (r.Parent_ID == parent_id)
                {
                    points.Add(r);
                }
            }

            return points;
        }

        public static void SetPoints(ArrayList points, int parent_id)
        {
            RemovePoints(parent_id);

            foreach (Point p in points)
            {
                // Coordinates are narrowed to Int16. In the default unchecked context, a value
                // outside its range wraps: 40000 becomes -25536.
                CreatePoint((short)p.X, (short)p.Y, parent_id);
            }
        }

        public static void RemovePoints(int parent_id)
        {
            // Matching rows are gathered into a separate list first, because removing them while
            // enumerating PointTable.Rows would change the collection being iterated.
            ArrayList points = GetPoints(parent_id);

            foreach (PointRow pr in points)
            {
                PointTable.RemovePointRow((PointRow)pr);
            }
        }

        public static ArrayList Copy(int parent_id)
        {
            // The result holds detached Point values, so it can be handed to SetPoints for another
            // owner without touching this owner's rows.
            ArrayList newPoints = GetPoints(parent_id);
            ArrayList points = new ArrayList();

            foreach (PointRow nPoints in newPoints)
            {
                points.Add(new Point(nPoints.X, nPoints.Y));
            }

            return points;
        }

        #endregion Вспомогательные методы и свойства
    }
}

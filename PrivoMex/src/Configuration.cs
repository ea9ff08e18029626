/*
 * Holds the editor's colors, sizes and option flags as static fields shared by the whole process,
 * and saves or loads most of them as one binary file. WriteConfiguration takes a snapshot of the
 * fields as a SerializedConfiguration through Serialize and writes it with BinaryFormatter.
 * readConfiguration reads such a file back, using the nested binder to limit which types may be
 * created, and then Deserialize copies the values onto the static fields. Path is joined to both
 * file names by plain concatenation, so it must be set before either file method is called if the
 * file is outside the working directory. The communication link properties only read from another
 * configuration object and are not saved here.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace PrivoMex
{
    /// <summary>
    /// Trida Configuration slouzi pro konfigruaci casti programu
    /// </summary>
    public class Configuration
    {
        //promenna nastavuje zda se ma povolit uprava a tvorba kodu v Macro tvurci
        public static bool CodeEditEnable = false;
        //Barva výběru
        public static System.Drawing.Color SelectingFrameColor = System.Drawing.Color.Black;
        //Barva pruhu nadpisu funkčního bloku
        public static System.Drawing.Color ObjTitleBeldColor = System.Drawing.Color.FromArgb(93, 125, 178);
        //Barva fontu nadpisu funkčního bloku
        public static System.Drawing.Color ObjTitleFontColor = System.Drawing.Color.White;
        //barva blokových objektů
        public static System.Drawing.Color BasicColor = System.Drawing.Color.LightGray;
        //barva prvků zařízení
        public static System.Drawing.Color DeviceColor = System.Drawing.Color.DarkKhaki;
        //barvz maker
        public static System.Drawing.Color MacroColor = System.Drawing.Color.DarkGray;
        //barva alarmů
        public static System.Drawing.Color AlarmColor = System.Drawing.Color.Red;
        //barva dočasného objektu při přidávání
        public static System.Drawing.Color ObjSelColor = System.Drawing.Color.Gray;

        //barva pozadí panelu
        public static System.Drawing.Color PanelColor = System.Drawing.Color.FromKnownColor(System.Drawing.KnownColor.Control);
        //Šířka objektů bez propojovacích vodičů
        public static int ObjectWidth = 70;
        //barva nadpisu pruhu analogového objektu
        public static System.Drawing.Color AnalogTitleBeldColor = System.Drawing.Color.LightCoral;
        //barva nadpisu pruhu digitálního objektu
        public static System.Drawing.Color DigitalTitleBeldColor = System.Drawing.Color.LightYellow;
        //barva textu nadpisu pruhu analogového objektu
        public static System.Drawing.Color AnalogTitleFontColor = System.Drawing.Color.Black;
        //barva textu nadpisu pruhu digitálního objektu
        public static System.Drawing.Color DigitalTitleFontColor = System.Drawing.Color.Black;
        //barva analogového objektu
        public static System.Drawing.Color AnalogColor = System.Drawing.Color.LightGray;
        //barva digitálního objektu
        public static System.Drawing.Color DigitalColor = System.Drawing.Color.LightGray;
        //barva nadpisu pruhu kalendáře
        public static System.Drawing.Color CalendarColor = System.Drawing.Color.Khaki;
        //barva textu nadpisu trend logu
        public static System.Drawing.Color TrendLogFontColor = System.Drawing.Color.Green;
        //Šířka registru
        public static int RegisterWidth = 30;
        //barvy v/v
        public static System.Drawing.Color[] IOColor = { System.Drawing.Color.Yellow, System.Drawing.Color.Orange,System.Drawing.Color.LawnGreen ,System.Drawing.Color.Red};
        //barva vstupu/výstupu při výběru
        public static System.Drawing.Color IOSelColor = System.Drawing.Color.Aqua;

        //Rozměr rozšířeného pinu
        public static System.Drawing.Point SizeOfExpandedPin = new System.Drawing.Point(120, 80);
        //Rozměr pinu funkčních bloků
        public static System.Drawing.Point SizeOfPin = new System.Drawing.Point(35, 15);
        //Rozměr pinu registru 16bitové hodnoty
        public static System.Drawing.Point SizeOfRegPin = new System.Drawing.Point(12, 17);
        // vodiče
        public static System.Drawing.Color CurrentConnectionLineColor = System.Drawing.Color.Magenta;
        //barva vodiče
        public static System.Drawing.Color ConnectionLineColor = System.Drawing.Color.Black;
        //barva vodiče
        public static System.Drawing.Color SelectedConnectionLineColor = System.Drawing.Color.Aqua;
        // Šířka objektů vodičů
        public static int ConnectionLineSize = 1;
        //Šířka propojovacího vodiče, výstupu nebo vstupu v makru při výběru
        public static int SelectedConnectionLineSize = 3;
        //barva textu jména proměnné
        public static System.Drawing.Color ValuesNameColor = System.Drawing.Color.Black;
        //barva textu pevné hodnoty
        public static System.Drawing.Color ValuesFixedColor = System.Drawing.Color.Black;
        //barva textu desítkové reprezentace
        public static System.Drawing.Color ValuesDecimalColor = System.Drawing.Color.Blue;
        //barva textu šestnáctkové reprezentace
        public static System.Drawing.Color ValuesHexColor = System.Drawing.Color.Green;
        //barva textu digitální reprezentace
        public static System.Drawing.Color ValuesDigitalColor = System.Drawing.Color.Black;
        //barva textu času
        public static System.Drawing.Color ValuesTimeColor = System.Drawing.Color.Red;
        //barva textu datumu
        public static System.Drawing.Color ValuesDateColor = System.Drawing.Color.DarkRed;

        

        //Zobrazit prioritu u propojeni v schematu
        public static bool ShowConnectionPriority = false;

        //Detekce kolize s ostatníma objektama
        public static bool CollisionDetection = false;
        //Zoom pri rolovani kolecka mysi
        public static bool ZoomOnScroll = false;
        //Zobrazit virtuální propojení
        public static bool ShowVirtualConnection = true;

        //Prichytavat registry k obejktum..
        public static bool SnapRegisters = true;

        //Kopirovat popis objektu
        public static bool CopyDescriptions = true;
        //Hledat jmena v scheme editoru
        public static string LastSearching="";

        /// <summary>
        /// Like LastSearching and CodeEditEnable, these search options are not copied by Serialize
        /// or Deserialize, so they return to these defaults on every start.
        /// </summary>
        public static bool SearchNames = true;
        public static bool SearchDescriptions = true;
        public static bool MatchCase = false;
        //cesta do adresáře macocontrol
        public static string Path="";
        /// <summary>
        /// Not saved or loaded with the other settings.
        /// </summary>
        public static bool InTest = false;
        //implicitni nastaveni vykonu pouze utilem s utilem
        public static bool EmulateIO = false;
        //Otevrit testovací reportovací obrazovku
        public static bool OpenTestLog = true;
        //Obnovovat poslední..
        public static bool Restore = false;
        //kontrola verzí na netu
        public static DateTime lastVersionCheck = new DateTime(2000, 1, 1);
        /// <summary>
        /// These three flags are saved: Serialize and Deserialize both copy them.
        /// </summary>
        public static bool CMDcompilation = false;
        public static bool CodeOptimalization= true;
        public static bool FirstRun = true;

        // language
        public static byte Language = 0;

        // custom color picker
        public static int[] CustomColors = null;

        // The link settings of Communication.cnf, for the baud rate detection (InfoForm).
        public static int ComTimeout { get { return global::Communication.Configuration.Current.ComTimeout; } }
        /// <summary>
        /// Like ComTimeout above, each getter reads Communication.Configuration.Current again on
        /// every access, so it shows the current link settings and is never stored or serialized by
        /// this class; the global:: prefix starts the name lookup at the root namespace, so the
        /// name cannot resolve to something inside PrivoMex.
        /// </summary>
        public static string localAddr { get { return global::Communication.Configuration.Current.localAddr; } }
        public static string remoteAddr { get { return global::Communication.Configuration.Current.remoteAddr; } }
        public static int Port { get { return global::Communication.Configuration.Current.Port; } }
        public static bool Server { get { return global::Communication.Configuration.Current.Server; } }

        /**
         * zapis konfigurace do souboru v plapu.. serializace
         * */
        
       
        public static void readConfiguration(string filename)
        {
           
            // Declared outside the try block so the catch block can close a stream that was opened
            // before the failure; it stays null if OpenRead itself throws.
            Stream streamRead = null;
            try
            {
                // A missing file throws FileNotFoundException, which reaches the caller through
                // the catch below.
                streamRead = System.IO.File.OpenRead(Path + filename);
                BinaryFormatter formater = new BinaryFormatter();
                // The formatter asks the binder about every type named in the stream, and the
                // binder's exception stops the read before any static field is changed.
                formater.Binder = new ConfigurationBinder();
                // The cast throws InvalidCastException if the root object is a different allowed
                // type, for example a plain string.
                SerializedConfiguration con = (SerializedConfiguration)formater.Deserialize(streamRead);
                // Closed before the values are applied, so the file handle is released even if
                // Deserialize throws.
                streamRead.Close();
                // Reached only after a complete read, so a corrupt or rejected file leaves every
                // static field at its previous value.
                Deserialize(con);

                
            }
            catch (Exception e)
            {
                // Null when OpenRead failed; otherwise the stream is closed here, which does no
                // harm if it was already closed before Deserialize threw.
                if (streamRead != null)
                {
                    streamRead.Close();
                }

                // No defaults are restored, so the caller must handle the failure.
                throw e;

            }

        }

        /// <summary>
        /// Always writes Privomex.cnf under Path, while readConfiguration takes its file name from
        /// the caller, so the caller must pass that same name to read the file back.
        /// </summary>
        public static void WriteConfiguration ()
        {
            Stream streamWrite =null;
            try
            {
                // OpenOrCreate lets the first save create the file.
                streamWrite = File.Open(Path + "Privomex.cnf", FileMode.OpenOrCreate);
                BinaryFormatter formater = new BinaryFormatter();
                // The snapshot takes the values the static fields hold at this moment.
                SerializedConfiguration con = Serialize();
                // No binder is set here, because the one used in readConfiguration only filters
                // types while reading.
                formater.Serialize(streamWrite, con);
                streamWrite.Close();
            }
            catch (Exception e)
            {
                 // Same cleanup as in readConfiguration: close the stream if it was opened, then
                 // pass the exception to the caller.
                 if (streamWrite != null)
                {
                    streamWrite.Close();
                }
                
                throw e;
                
            }
        }


        /**
         * process serialized data
         * */

        public static void Deserialize(SerializedConfiguration sc)
        {
            // sc must not be null. Fields it does not carry, such as CodeEditEnable, the search
            // options, Path and InTest, keep their current values.
            SelectingFrameColor = sc.SelectingFrameColor;
            ObjTitleBeldColor = sc.ObjTitleBeldColor;
            ObjTitleFontColor = sc.ObjTitleFontColor;
            BasicColor = sc.BasicColor;
            MacroColor = sc.MacroColor;
            DeviceColor = sc.DeviceColor;
            AlarmColor = sc.AlarmColor;
            ObjSelColor = sc.ObjSelColor;
            PanelColor = sc.PanelColor;
            ObjectWidth = sc.ObjectWidth;
            AnalogTitleBeldColor = sc.AnalogTitleBeldColor;
            DigitalTitleBeldColor = sc.DigitalTitleBeldColor;
            AnalogTitleFontColor = sc.AnalogTitleFontColor;
            DigitalTitleFontColor = sc.DigitalTitleFontColor;
            AnalogColor = sc.AnalogColor;
            DigitalColor = sc.DigitalColor;
            CalendarColor = sc.CalendarColor;
            TrendLogFontColor = sc.TrendLogFontColor;
            RegisterWidth = sc.RegisterWidth;
            // Copies element by element into the existing IOColor array instead of replacing it,
            // so any other holder of that array sees the new colors; if sc.IOColor has fewer than
            // four entries, IndexOutOfRangeException is thrown after the fields above have already
            // been overwritten.
            for (int i = 0; i < 4; i++)
            {
                IOColor[i] = sc.IOColor[i];
            }
            IOSelColor = sc.IOSelColor;
            SizeOfExpandedPin = sc.SizeOfExpandedPin;
            SizeOfPin = sc.SizeOfPin;
            SizeOfRegPin = sc.SizeOfRegPin;
            CurrentConnectionLineColor = sc.CurrentConnectionLineColor;
            ConnectionLineColor = sc.ConnectionLineColor;
            SelectedConnectionLineColor = sc.SelectedConnectionLineColor;
            ConnectionLineSize = sc.ConnectionLineSize;
            SelectedConnectionLineSize = sc.SelectedConnectionLineSize;
            ValuesNameColor = sc.ValuesNameColor;
            ValuesFixedColor = sc.ValuesFixedColor;
            ValuesDecimalColor = sc.ValuesDecimalColor;
            ValuesHexColor = sc.ValuesHexColor;
            ValuesDigitalColor = sc.ValuesDigitalColor;
            ShowConnectionPriority = sc.ShowConnectionPriority;
            CollisionDetection = sc.CollisionDetection;
            ZoomOnScroll = sc.ZoomOnScroll;
            ShowVirtualConnection = sc.ShowVirtualConnection;
            SnapRegisters = sc.SnapRegisters;
            CopyDescriptions = sc.CopyDescriptions;
            EmulateIO = sc.EmulateIO;
            OpenTestLog = sc.OpenTestLog;
            Restore = sc.Restore;
            lastVersionCheck = sc.lastVersionCheck;
            CMDcompilation = sc.CMDcompilation;
            CodeOptimalization = sc.CodeOptimalization;
            FirstRun = sc.FirstRun;
            Language = sc.Language;
            // Assigns the reference, so the static field and sc share one array afterwards; a null
            // in the file sets CustomColors to null.
            CustomColors = sc.CustomColors;
        }
        /**
         * prepare for serialization
         * */

        public static SerializedConfiguration Serialize()
        {
            // Builds a new snapshot object on each call and only reads the static fields.
            SerializedConfiguration sc = new SerializedConfiguration();
            sc.SelectingFrameColor = SelectingFrameColor;
            sc.ObjTitleBeldColor = ObjTitleBeldColor;
            sc.ObjTitleFontColor = ObjTitleFontColor;
            sc.BasicColor = BasicColor;
            sc.MacroColor = MacroColor;
            sc.DeviceColor = DeviceColor;
            sc.AlarmColor = AlarmColor;
            sc.ObjSelColor = ObjSelColor;
            sc.PanelColor = PanelColor;
            sc.ObjectWidth = ObjectWidth;
            sc.AnalogTitleBeldColor = AnalogTitleBeldColor;
            sc.DigitalTitleBeldColor = DigitalTitleBeldColor;
            sc.AnalogTitleFontColor = AnalogTitleFontColor;
            sc.DigitalTitleFontColor = DigitalTitleFontColor;
            sc.AnalogColor = AnalogColor;
            sc.DigitalColor = DigitalColor;
            sc.CalendarColor = CalendarColor;
            sc.TrendLogFontColor = TrendLogFontColor;
            sc.RegisterWidth = RegisterWidth;
            // Writes into sc.IOColor by index, so the new SerializedConfiguration must already
            // have that array with at least four slots; only indices 0 to 3 are saved.
            for (int i = 0; i < 4; i++)
            {
                sc.IOColor[i] = IOColor[i];
            }
            sc.IOSelColor = IOSelColor;
            sc.SizeOfExpandedPin = SizeOfExpandedPin;
            sc.SizeOfPin = SizeOfPin;
            sc.SizeOfRegPin = SizeOfRegPin;
            sc.CurrentConnectionLineColor = CurrentConnectionLineColor;
            sc.ConnectionLineColor = ConnectionLineColor;
            sc.SelectedConnectionLineColor = SelectedConnectionLineColor;
            sc.ConnectionLineSize = ConnectionLineSize;
            sc.SelectedConnectionLineSize = SelectedConnectionLineSize;
            sc.ValuesNameColor = ValuesNameColor;
            sc.ValuesFixedColor = ValuesFixedColor;
            sc.ValuesDecimalColor = ValuesDecimalColor;
            sc.ValuesHexColor = ValuesHexColor;
            sc.ValuesDigitalColor = ValuesDigitalColor;
            sc.ShowConnectionPriority = ShowConnectionPriority;
            sc.CollisionDetection = CollisionDetection;
            sc.ZoomOnScroll = ZoomOnScroll;
            sc.ShowVirtualConnection = ShowVirtualConnection;
            sc.SnapRegisters = SnapRegisters;
            sc.CopyDescriptions = CopyDescriptions;
            sc.EmulateIO = EmulateIO;
            sc.OpenTestLog = OpenTestLog;
            sc.Restore = Restore;
            sc.lastVersionCheck = lastVersionCheck;
            sc.CMDcompilation = CMDcompilation;
            sc.CodeOptimalization = CodeOptimalization;
            sc.FirstRun = FirstRun;
            sc.Language = Language;
            // The reference is stored as is, so the snapshot and the static field share one array.
            sc.CustomColors = CustomColors;

            return sc;
        }

        /**
         * povoli pri nacitani konfigurace jen ocekavane typy
         * */
        private sealed class ConfigurationBinder : SerializationBinder
        {
            /// <summary>
            /// BinaryFormatter calls this for each type name in the stream; with throwOnError false
            /// an unknown assembly or type gives null, which is reported with the same
            /// SerializationException as a disallowed type and stops the whole read.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                Type type = Type.GetType(typeName + ", " + assemblyName, false);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Nepovoleny typ v konfiguraci: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Removes any number of array ranks first, for example Color[] to Color or int[][] to
            /// int, so arrays are judged by their element type.
            /// </summary>
            private static bool IsAllowed(Type type)
            {
                while (type.IsArray)
                {
                    type = type.GetElementType();
                }
                // Every type defined in the same assembly as Configuration is accepted.
                if (type.Assembly == typeof(Configuration).Assembly)
                {
                    return true;
                }
                // Only these three System.Drawing types are accepted; other System.Drawing types
                // fall through to the last check and are refused.
                if (type == typeof(System.Drawing.Color) || type == typeof(System.Drawing.Point) || type == typeof(System.Drawing.KnownColor))
                {
                    return true;
                }
                // Anything else must be primitive, an enum, string, DateTime or decimal; for
                // example, List<int> fails every check, so BindToType throws.
                return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal);
            }
        }
    }
}

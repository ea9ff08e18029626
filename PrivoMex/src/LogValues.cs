using System;
using System.Collections;
using System.IO;

namespace PrivoMex {
    /// <summary>
    /// Keeps the project's Variables.log, a tab-separated text log of variable values, and an
    /// in-memory ArrayList of parsed entries. Header lines start with "Time" and list the
    /// variables. Data lines start with a timestamp and hold one integer per header column.
    /// LoadLogs fills Logs from the file for a time range, AddLog appends live lines, and
    /// GetLogValues/GetLogValue pull one variable's series out of it. The static lastHeader is
    /// shared by these methods.
    /// </summary>
    public class LogValues {
        /// <summary>
        /// One parsed line of the log. When NewTest is true the line is a header and VU holds the
        /// variables' UIDs in column order. When NewTest is false it is a data row and VU holds the
        /// values in that same column order.
        /// </summary>
        public class LogAll {
            public bool NewTest;
            public DateTime Timestamp;
            public int[] VU;

            public LogAll( bool newtest, DateTime timestamp, int[] vu ) {
                this.NewTest = newtest;
                this.Timestamp = timestamp;
                this.VU = vu;
            }
        }

        /// <summary>
        /// One sample of a single variable. Empty marks a point with no value, either a header
        /// boundary or a row whose header lacks the variable.
        /// </summary>
        public class Log {
            public bool Empty;
            public DateTime Timestamp;
            public int Value;

            public Log( DateTime timestamp ) {
                this.Empty = true;
                this.Timestamp = timestamp;
            }
            public Log( DateTime timestamp, int value ) {
                this.Empty = false;
                this.Timestamp = timestamp;
                this.Value = value;
            }
        }

        /// <summary>
        /// The most recent header entry seen. GetLogValue relies on it to map a UID to a column, so
        /// headers must be processed before their data rows.
        /// </summary>
        private static LogAll lastHeader = null;
        public static ArrayList Logs = null;

        /// <summary>
        /// Bounds of the loaded range. DateTime.MinValue for From and DateTime.MaxValue for To mean
        /// unbounded.
        /// </summary>
        public static DateTime From, To;
        /// <summary>
        /// Appends a blank line and then a header of the form "Time&lt;TAB&gt;Name Index UID" for
        /// each variable. If the file cannot be opened, it returns without updating the form.
        /// </summary>
        public static void NewLog( ArrayList vars, VariableLogGraphForm vlgf ) {
            System.IO.StreamWriter sw;
            try {
                sw = new System.IO.StreamWriter( Project.ProjectFolder + "Variables.log", true );
            } catch ( Exception ) {
                return;
            }
            sw.WriteLine();
            string line = "Time";
            foreach ( Variable v in vars ) {
                line += '\t' + v.Name + ' ' + v.Index.ToString() + ' ' + v.UID.ToString();
            }
            sw.WriteLine( line );
            sw.Close();
            if ( vlgf != null )
                vlgf.Update( line );
        }
        /// <summary>
        /// Appends one data row with a millisecond timestamp followed by each variable's CurVal, in
        /// the order of vars. The text is returned even when the file cannot be opened, so callers
        /// can still show it.
        /// </summary>
        public static string StoreValues( ArrayList vars ) {
            string text;
            text = DateTime.Now.ToString( "yyyy-MM-dd HH:mm:ss.fff" );
            foreach ( Variable v in vars ) {
                text += '\t' + v.CurVal.ToString();
            }
            System.IO.StreamWriter sw;
            try {
                sw = new System.IO.StreamWriter( Project.ProjectFolder + "Variables.log", true );
            } catch ( Exception ) {
                return text;
            }
            sw.WriteLine( text );
            sw.Close();
            return text;
        }
        /// <summary>
        /// Rebuilds Logs from the file for the range from..to. It returns a size warning when the
        /// file exceeds 100 MB, but loading still proceeds; any parse or I/O exception ends loading
        /// silently.
        /// </summary>
        public static string LoadLogs( DateTime from, DateTime to ) {
            Logs = new ArrayList();
            LogValues.From = from;
            LogValues.To = to;
            string ret = "";
            try {
                FileInfo fl = new FileInfo( Project.ProjectFolder + "Variables.log" );
                // 100 MB is 1024*1024*100 bytes. A 250 MB file yields "250 MB" through integer
                // division.
                if ( fl.Length > 1024 * 1024 * 100 ) {
                    ret = "The size of Variable.log file is: " + ( fl.Length / ( 1024 * 1024 ) ).ToString() + " MB. Please delete file or remove some logs to speedup logging process";
                }
                System.IO.StreamReader sr = new System.IO.StreamReader( Project.ProjectFolder + "Variables.log" );
                string header = null;
                string prev_line = null;
                string line = null;
                while ( !sr.EndOfStream ) {
                    line = sr.ReadLine();
                    // Skips the blank separator lines written by NewLog, and guards Substring(0,
                    // 4) against short lines.
                    if ( line.Length < 4 )
                        continue;
                    if ( line.Substring( 0, 4 ) == "Time" ) {
                        header = line;
                        prev_line = line;
                        continue;
                    }
                    DateTime timestamp = DateTime.Parse( line.Substring( 0, line.IndexOf( '\t' ) ) );
                    // Stops at the first data row whose timestamp is at or after From, or at the
                    // very first row when From is unbounded. prev_line then holds the line before
                    // it.
                    if ( LogValues.From == DateTime.MinValue || LogValues.From <= timestamp )
                        break;
                    prev_line = line;
                }
                // If no row reached the range, the loop ran to the end and line equals prev_line.
                // Only the last header is recorded then, stamped with the current time, so live
                // rows can follow it.
                if ( prev_line == null || line == null || prev_line == null || line == prev_line ) {
                    if ( header != null ) {
                        DateTime timestamp = DateTime.Now;
                        string[] vars = header.Split( '\t' );
                        int[] vu = new int[ vars.Length - 1 ];
                        for ( int i = 0; i < vars.Length - 1; i++ ) {
                            string[] t = vars[ i + 1 ].Split( ' ' );
                            // The third space-separated field of each header column is the UID
                            // written by NewLog.
                            vu[ i ] = Int32.Parse( t[ 2 ] );
                        }
                        lastHeader = new LogAll( true, timestamp, vu );
                        Logs.Add( lastHeader );
                    }
                    sr.Close();
                    return "";
                }
                // The first in-range row is preceded by the header that was active for it, with
                // both stamped with that row's time.
                DateTime frm = DateTime.Parse( line.Substring( 0, line.IndexOf( '\t' ) ) );
                string[] varsLog = header.Split( '\t' );
                int[] vuLog = new int[ varsLog.Length - 1 ];
                for ( int i = 0; i < varsLog.Length - 1; i++ ) {
                    string[] t = varsLog[ i + 1 ].Split( ' ' );
                    vuLog[ i ] = Int32.Parse( t[ 2 ] );
                }
                LogAll la = new LogAll( true, frm, vuLog );
                Logs.Add( la );
                string[] values = line.Split( '\t' );
                int[] val = new int[ values.Length - 1 ];
                for ( int i = 0; i < values.Length - 1; i++ ) {
                    val[ i ] = Int32.Parse( values[ i + 1 ] );
                }
                Logs.Add( new LogAll( false, frm, val ) );

                // An unbounded From is narrowed to the first loaded row's time.
                if ( LogValues.From == DateTime.MinValue )
                    LogValues.From = frm;
                // Clearing header means only headers met after the first row create new header
                // entries below.
                header = null;
                DateTime timestamp_prev = frm;
                while ( !sr.EndOfStream ) {
                    line = sr.ReadLine();
                    if ( line.Length < 4 ) continue;
                    // A header seen here is held until the next data row so that its entry carries
                    // that row's timestamp.
                    if ( line.Substring( 0, 4 ) == "Time" ) {
                        header = line;
                        continue;
                    }
                    DateTime timestamp = DateTime.Parse( line.Substring( 0, line.IndexOf( '\t' ) ) );
                    timestamp_prev = timestamp;
                    // Reading stops at the first row later than a bounded To. That row is not
                    // added, but timestamp_prev already holds its time.
                    if ( LogValues.To != DateTime.MaxValue && LogValues.To < timestamp ) {
                        break;
                    }
                    if ( header != null ) {
                        timestamp = DateTime.Parse( line.Substring( 0, line.IndexOf( '\t' ) ) );
                        string[] vars = header.Split( '\t' );
                        int[] vu = new int[ vars.Length - 1 ];
                        for ( int i = 0; i < vars.Length - 1; i++ ) {
                            string[] t = vars[ i + 1 ].Split( ' ' );
                            vu[ i ] = Int32.Parse( t[ 2 ] );
                        }
                        lastHeader = new LogAll( true, timestamp, vu );
                        Logs.Add( lastHeader );
                        header = null;
                    }
                    timestamp = DateTime.Parse( line.Substring( 0, line.IndexOf( '\t' ) ) );
                    values = line.Split( '\t' );
                    val = new int[ values.Length - 1 ];
                    for ( int i = 0; i < values.Length - 1; i++ ) {
                        val[ i ] = Int32.Parse( values[ i + 1 ] );
                    }
                    Logs.Add( new LogAll( false, timestamp, val ) );
                }
                // When To was unbounded or the file was read to the end, To becomes the timestamp
                // of the last row read.
                if ( LogValues.To == DateTime.MaxValue || sr.EndOfStream ) {
                    LogValues.To = timestamp_prev;
                }
                sr.Close();
            } catch ( Exception ) {
            }
            return ret;
        }
        /// <summary>
        /// Parses one line produced by NewLog or StoreValues and appends it to Logs, which LoadLogs
        /// must have created. Header entries get the current time and data rows move To forward.
        /// </summary>
        public static LogAll AddLog( string log, DateTime from ) {
            LogAll la = null;
            if ( from != DateTime.MinValue )
                LogValues.From = from;

            if ( log.Substring( 0, 4 ) == "Time" ) {
                string[] vars = log.Split( '\t' );
                int[] vu = new int[ vars.Length - 1 ];
                for ( int i = 0; i < vars.Length - 1; i++ ) {
                    string[] t = vars[ i + 1 ].Split( ' ' );
                    vu[ i ] = Int32.Parse( t[ 2 ] );
                }
                la = new LogAll( true, DateTime.Now, vu );
                lastHeader = la;
            } else {
                DateTime timestamp = DateTime.Parse( log.Substring( 0, log.IndexOf( '\t' ) ) );
                To = timestamp;
                string[] values = log.Split( '\t' );
                int[] val = new int[ values.Length - 1 ];
                for ( int i = 0; i < values.Length - 1; i++ ) {
                    val[ i ] = Int32.Parse( values[ i + 1 ] );
                }
                la = new LogAll( false, timestamp, val );
            }
            Logs.Add( la );

            //remove all logs outside range
            ArrayList removeList = new ArrayList();
            // With a start bound, data entries older than from are dropped. Headers are kept so
            // the column layout survives.
            if ( from != DateTime.MinValue ) {
                foreach ( LogAll l in Logs ) {
                    if ( !l.NewTest && l.Timestamp < from ) {
                        removeList.Add( l );
                    }
                }
                foreach ( LogAll la1 in removeList ) {
                    Logs.Remove( la1 );
                }

                //remove duplicate new tests
                removeList = new ArrayList();
                LogAll prev = null;
                foreach ( LogAll l in Logs ) {
                    // Of two adjacent headers only the later one is kept. For example [H1, D(old),
                    // H2, D] with D(old) trimmed becomes [H1, H2, D] and then [H2, D].
                    if ( prev != null && ( prev.NewTest && l.NewTest ) ) {
                        removeList.Add( prev );
                    }
                    prev = l;
                }
                foreach ( LogAll la1 in removeList ) {
                    Logs.Remove( la1 );
                }
            }
            return la;
        }
        /// <summary>
        /// Returns one Log per entry in Logs for the variable with this UID, or null if Logs is
        /// empty or does not begin with a header.
        /// </summary>
        public static ArrayList GetLogValues( int uid ) {
            if ( Logs == null || Logs.Count < 1 )
                return null;
            ArrayList als = new ArrayList();
            LogAll la = (LogAll) Logs[ 0 ];
            if ( !la.NewTest ) return null;

            int pos = -1;
            int cnt = 0;
            foreach ( LogAll l in Logs ) {
                // Each header resets pos to the variable's column in that header, or -1 if absent,
                // and adds an empty point as a boundary. For example, header UIDs {7, 12} with uid
                // 12 give pos 1, so a row with values {5, 9} yields 9.
                if ( l.NewTest ) {
                    pos = -1;
                    for ( int j = 0; j < l.VU.Length; j++ ) {
                        if ( l.VU[ j ] == uid ) {
                            pos = j;
                            break;
                        }
                    }
                    als.Add( new Log( l.Timestamp ) );
                    continue;
                }
                if ( pos >= 0 )
                    als.Add( new Log( l.Timestamp, l.VU[ pos ] ) );
                else
                    als.Add( new Log( l.Timestamp ) );
                cnt++;
            }
            return als;
        }

        /// <summary>
        /// Streaming form of GetLogValues for entries fed in order. A header updates lastHeader and
        /// yields an empty point. A data row before any header yields null.
        /// </summary>
        public static Log GetLogValue( int uid, LogAll la ) {
            Log l = null;
            if ( la.NewTest ) {
                lastHeader = la;
                l = new Log( la.Timestamp );
            } else {
                if ( lastHeader != null ) {
                    int pos = -1;
                    for ( int j = 0; j < lastHeader.VU.Length; j++ ) {
                        if ( lastHeader.VU[ j ] == uid ) {
                            pos = j;
                            break;
                        }
                    }
                    if ( pos >= 0 )
                        l = new Log( la.Timestamp, la.VU[pos] );
                    else
                        l = new Log( la.Timestamp );
                }
            }
            return l;
        }
    }
}

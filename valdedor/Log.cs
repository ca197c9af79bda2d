namespace valdedor
{
    using System.IO;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Logger Class
    /// </summary>
    public class Log
    {
        /// <summary>
        /// Set this for different log files
        /// </summary>
        public static string LogFile = "log.txt";

        /// <summary>
        /// Print a string
        /// </summary>
        /// <param name="_str">message to be printed</param>
        public static void Print(string _str)
        {
            //Write to file
            LogToFile(_str);

            //print in app
            Main.I.LogAdd(_str);
        }

        /// <summary>
        /// Log something to file
        /// </summary>
        /// <param name="_str">Message</param>
        protected static void LogToFile(string _str)
        {
            //create file/open for appending
            StreamWriter lWriter;
            // The path is relative, so it resolves against the process working directory, not the
            // app path.
            if( !File.Exists(LogFile) ) //if file isnt there, create
            { 
                lWriter = new StreamWriter(LogFile);
            }
            else //file is there, open for appending
            { 
                lWriter = File.AppendText(LogFile); 
            }

            //Write
            lWriter.WriteLine(_str);
            // Closing right after each line flushes it to disk, so every message survives a crash,
            // at the cost of reopening the file on every call.
            lWriter.Close();
        }

    }
}

/*
 * Keeps per-day counts of photos captured and prints done, plus a set of e-mail addresses, in
 * memory and mirrors both to two semicolon-separated CSV files in a metrics folder beside the
 * application. Init builds the one shared instance, which the constructor publishes through I, and
 * then loads both files. Loaded addresses pass through AddMail, which rewrites the mail file each
 * time. Each counter increment first makes sure a row exists for the current date, then rewrites
 * the whole metrics file. Values are written wrapped in double quotes and read back by stripping
 * them.
 */
namespace valdedor
{
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;

    public class MetricsCollector
    {
        /// <summary>
        /// Shared instance set by the constructor; Init only creates and loads when it is still
        /// null.
        /// </summary>
        public static MetricsCollector I;

        public string MetricsLocation;
        public string MailsLocation;

        /// <summary>
        /// Date key into Metrics, refreshed by EnsureMetricsDayExists so counts after midnight go
        /// to a new row; "/" in the format becomes the current culture's date separator.
        /// </summary>
        public string Today;

        public HashSet<string> Mails;
        /// <summary>
        /// Keys are fixed-width year, month, day strings, so the plain string sort in SaveMetrics
        /// orders rows by date.
        /// </summary>
        public Dictionary<string, MetricsDay> Metrics;

        public char SplitChar;

        public MetricsCollector()
        {

            //Constructor
            this.MetricsLocation = Settings.I.GetAppPath() + "metrics/metrics.csv";
            this.MailsLocation = Settings.I.GetAppPath() + "metrics/emails.csv";
            this.Today = System.DateTime.Now.Date.ToString("yyyy/MM/dd");

            this.Mails = new HashSet<string>();
            this.Metrics = new Dictionary<string, MetricsDay>();
            this.SplitChar = ';';

            I = this;
        }

        /// <summary>
        /// Finalizer writes both files when the instance is collected.
        /// </summary>
        ~MetricsCollector()
        {
            Save();
        }

        public static void Init()
        {
            if(I == null)
            {
                new MetricsCollector();
                // The constructor has already assigned I, so this loads into the new object.
                I.Load();
            }
        }

        public void Load()
        {
            LoadMails();
            LoadMetrics();
        }

        protected string Sanitize(string str)
        {
            // Removes every double quote, so "\"12\"" becomes "12".
            return str.Replace("\"", "");
        }

        protected int SanitizeInt(string str)
        {
            // int.Parse throws on a non-numeric field, which aborts LoadMetrics.
            return int.Parse(Sanitize(str));
        }

        protected string SanitizeWrite(string str)
        {
            return "\"" + str + "\"";
        }

        protected string SanitizeWriteInt(int num)
        {
            return SanitizeWrite(num.ToString());
        }

        public void LoadMetrics()
        {
            if(File.Exists(this.MetricsLocation))
            {

                string[] lLines = File.ReadAllLines(this.MetricsLocation);

                //skip headers
                bool lSkip = true;

                foreach(string lLine in lLines)
                {

                    if (!lSkip)
                    {
                        string[] lSplitter = lLine.Split(this.SplitChar);
                        // Rows without exactly three fields are ignored.
                        if (lSplitter.Length == 3)
                        {
                            // Dictionary.Add throws if the same date appears twice in the file.
                            this.Metrics.Add(
                                Sanitize(lSplitter[0]),
                                new MetricsDay(
                                    this.SanitizeInt(lSplitter[1]),
                                    this.SanitizeInt(lSplitter[2])
                                )
                            );
                        }
                    }
                    else
                    {
                        //header line done, read the following lines
                        lSkip = false;
                    }


                }


            }
        }

        public void LoadMails()
        {
            if(File.Exists(this.MailsLocation))
            {
                string[] mails = File.ReadAllLines(this.MailsLocation);
                foreach(string mail in mails)
                {
                    // AddMail saves after each line, so the file is rewritten once per entry, and
                    // repeated addresses collapse into one.
                    AddMail(this.Sanitize(mail));
                }
            }
        }

        protected void CreateMetricsFolder()
        {
            if (!File.Exists("metrics "))
            {
                // The folder of MetricsLocation and MailsLocation, beside the program.
                System.IO.Directory.CreateDirectory(Settings.I.GetAppPath() + "metrics");
            }
        }


        public void SaveMetrics()
        {
            CreateMetricsFolder();

            List<string> lKeys = this.Metrics.Keys.ToList();
            lKeys.Sort();

            // This constructor overwrites the file, so it holds exactly the current dictionary
            // after each save.
            using (StreamWriter lWriter = new StreamWriter(this.MetricsLocation))
            {
                // Header row, which LoadMetrics skips by position as the first line.
                lWriter.WriteLine(this.SanitizeWrite("Fecha") + this.SplitChar.ToString() + this.SanitizeWrite("Fotos Capturadas") + this.SplitChar.ToString() + this.SanitizeWrite("Impresiones"));
                foreach (string lDate in lKeys)
                {
                    MetricsDay lDay = this.Metrics[lDate];
                    lWriter.WriteLine(
                        this.SanitizeWrite(lDate) + this.SplitChar.ToString() +
                        this.SanitizeWriteInt(lDay.PhotosTaken) + this.SplitChar.ToString() +
                        this.SanitizeWriteInt(lDay.PrintsDone));
                }
            }
        }

        public void SaveMails()
        {
            CreateMetricsFolder();

            using (StreamWriter lWriter = new StreamWriter(this.MailsLocation))
            {
                // HashSet enumeration order is not defined, so line order may differ between
                // saves.
                foreach(string mail in this.Mails)
                {
                    lWriter.WriteLine(this.SanitizeWrite(mail));
                }
            }
        }

        public void Save()
        {
            SaveMails();
            SaveMetrics();
        }

        public void AddMail(string mail)
        {
            if(!this.Mails.Contains(mail))
            {
                this.Mails.Add(mail);
            }
            // The file is saved even when the address was already present.
            SaveMails();
        }

        public void EnsureMetricsDayExists()
        {
            this.Today = System.DateTime.Now.Date.ToString("yyyy/MM/dd");
            if (!this.Metrics.ContainsKey(this.Today))
            {
                this.Metrics.Add(this.Today, new MetricsDay());
            }
        }

        public void AddPhotoTaken()
        {
            this.EnsureMetricsDayExists();
            // On the second photo of a day the count goes from 1 to 2 and the full file is
            // rewritten.
            this.Metrics[this.Today].PhotosTaken += 1;
            this.SaveMetrics();
        }

        public void AddPrintsDone()
        {
            this.EnsureMetricsDayExists();
            this.Metrics[this.Today].PrintsDone += 1;
            this.SaveMetrics();
        }

        #region Helper Classes

        /// <summary>
        /// Counters for one date; the parameterless constructor starts both at zero.
        /// </summary>
        public class MetricsDay
        {

            public int PhotosTaken;
            public int PrintsDone;

            public MetricsDay()
            {
                this.PhotosTaken = 0;
                this.PrintsDone = 0;
            }

            public MetricsDay(int photosTaken, int printsDone)
            {
                this.PhotosTaken = photosTaken;
                this.PrintsDone = printsDone;
            }

        }

        #endregion
    }
}

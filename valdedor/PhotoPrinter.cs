/*
 * Prints a photo on a background thread: the constructor keeps a private clone of the image and
 * this printer's layout from the config, and Print starts a thread that runs PrintWorker.
 * PrintWorker sends a PrintDocument through the given printer settings, which calls PhotoPrintPage
 * once per page. Each call draws the same image and uses up one copy until none are left. Print
 * counts the job in the metrics as soon as the thread starts, not when printing ends.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Threading;

namespace valdedor
{
    public class PhotoPrinter
    {
        protected PrinterSettings m_printerSettings;
        protected Bitmap m_image;
        protected ConfigPrinter m_printer;
        protected int m_copyCount;
        protected bool m_rotated;

        public PhotoPrinter(PrinterSettings _printer, Bitmap _image, int _printerNum, int _copyCount)
        {
            m_printer = Config.I.GetConfigPrinter(_printerNum);
            m_copyCount = _copyCount;
            m_printerSettings = _printer;
            // The clone lets the caller keep or dispose its own bitmap while this thread rotates
            // and disposes the copy.
            m_image = (Bitmap)_image.Clone();
        }

        public void Print()
        {
            Thread hilo = new Thread(new ThreadStart(PrintWorker));
            hilo.Start();
            MetricsCollector.I.AddPrintsDone();
        }

        private void PrintWorker()
        {
            try
            {
                PrintDocument docToPrint = new PrintDocument();

                docToPrint.PrinterSettings = m_printerSettings;
                docToPrint.PrintPage += new PrintPageEventHandler(PhotoPrintPage);

                // Blocks this worker thread until PhotoPrintPage reports that there are no more
                // pages.
                docToPrint.Print();
            }
            catch (Exception _e)
            {
                MessageBox.Show("No se pudo imprimir el documento.\nRevise que la impresora esté configurada correctamente.\nMensaje: "+ _e.Message, "Error",
                             MessageBoxButtons.OK);
            }
            // The clone is this printer's own; every copy has been drawn by now.
            m_image.Dispose();

        }

        private void PhotoPrintPage(object sender, PrintPageEventArgs e)
        {
            // The base photo is 152 by 102 millimetres, so PhotoWidth / 152 is the scale factor;
            // for example, a PhotoWidth of 152 with a PrintScale of 90 gives 0.9, which draws
            // 136.8 by 91.8 mm.
            float ImageWidth = (float)m_printer.PhotoWidth / 152;
            float md_width;
            float md_height;

            if (m_printer.PhotoRotate == 1)
            {
                md_width = 102;
                md_height = 152;

                // The handler runs once per copy on the same bitmap, so the flag keeps it from
                // turning the image a further 90 degrees on each page.
                if (!m_rotated)
                {
                    m_image.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    m_rotated = true;
                }
            }
            else
            {
                md_width = 152;
                md_height = 102;
            }
            ImageWidth *= (float)Config.I.PrintScale / 100;

            Graphics mg = e.Graphics;
            mg.PageUnit = GraphicsUnit.Millimeter;
            mg.DrawImage(m_image, new RectangleF(m_printer.PhotoX, m_printer.PhotoY, md_width * ImageWidth, md_height * ImageWidth));

            // A copy count of 0 or 1 still prints one page, because the count is checked only
            // after drawing.
            m_copyCount--;
            e.HasMorePages = (m_copyCount > 0);
        }
    }
}

namespace valdedor
{
    /// <summary>
    /// One printer's settings: the printer's name and where the photo goes on the page, in
    /// millimetres; PhotoRotate 1 turns the photo a quarter turn.
    /// </summary>
    public class ConfigPrinter
    {
        public string Printer;
        public int PhotoWidth;
        public int PhotoX;
        public int PhotoY;
        public int PhotoRotate;
    }
}

namespace MobileScan.Shared.Model
{
    /// <summary>
    /// One point of a signature stroke, written as "x,y;" and read back from "x,y".
    /// </summary>
    public class SignaturePoints
    {
        public SignaturePoints(int x, int y)
        {
            X = x;
            Y = y;
        }

        public SignaturePoints(string text)
        {
            var parts = text.Split(',');
            X = int.Parse(parts[0]);
            Y = int.Parse(parts[1]);
        }

        public int X { get; set; }
        public int Y { get; set; }

        public override string ToString()
        {
            return string.Format("{0},{1};", X, Y);
        }
    }
}

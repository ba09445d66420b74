namespace NORVOLOR.Mustang.Data.Regions
{
    /// <summary>
    /// A run of Length pixels of one image row Y, starting at column X.
    /// </summary>
    public class Chord
    {
        public Chord(int x, int y, int length)
        {
            X = x;
            Y = y;
            Length = length;
        }

        public int X { get; }

        public int Y { get; }

        public int Length { get; }
    }
}

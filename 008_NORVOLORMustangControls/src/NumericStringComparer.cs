namespace NORVOLOR.Mustang.Controls
{
    public class NumericStringComparer : DirectionalComparer<string>
    {
        /// <summary>
        /// Empty or null strings always sort last. Text that is not a number counts as 0. Numbers
        /// compare smaller-first, so with Ascending "2" comes before "10".
        /// </summary>
        protected override int OnCompare(string x, string y)
        {
            var xIsEmpty = string.IsNullOrEmpty(x);
            var yIsEmpty = string.IsNullOrEmpty(y);

            if (xIsEmpty && yIsEmpty)
            {
                return 0;
            }

            if (xIsEmpty)
            {
                return 1;
            }

            if (yIsEmpty)
            {
                return -1;
            }

            double xD;
            // Parsing uses the current culture, so the decimal separator depends on the machine's
            // settings.
            if (!double.TryParse(x, out xD))
            {
                xD = 0;
            }

            double yD;
            if (!double.TryParse(y, out yD))
                yD = 0;

            if (xD < yD)
                return -1;
            
            if (xD > yD)
                return 1;

            return 0;
        }
    }
}

/*
 * Builds a key by walking a grid of marker strings from a random start row and column in a given
 * direction, taking one character per step. BuildKey() draws the length and start position, and
 * ConstructKey reads them together with Direction. GetKeyDescriptor writes these four values as
 * padded comma-separated numbers, and BuildKey(string) parses them back, so both sides need the
 * same grid and StaticDescriptorLength. Every random choice comes from NextRandom.
 */
using System;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace RandomKey
{
    public class RandomKey
    {
        #region Private/Protected Vars
        /// <summary>
        /// Grid rows; column bounds come from row 0, so every row must match its length.
        /// Descriptors hold only indices, so editing these rows changes the keys they rebuild.
        /// </summary>
        protected string[] m_markers = new string[] {
            "E388e564Bb4040E78fB6268120b5521D",
            "84525762d2Ef46178BbEe9CA60cFaBa7",
            "245Aa8A0cDe44342A9F0f3E598fD41cA",
            "dCc0A41302c345F59698d5CaE32a4AcE",
            "08C134fE645847108f5A09a4B7310c10",
            "071dBf900Ec1413FaA8bC42f153E1648",
            "6A189FdAeD894DaB93590a413CdA1fB6",
            "28aCe9C59cE04925815cCfBeA9eC4b04",
            "E83a43D7d48E40e5B6b20Df8B72b2708",
            "25277a837B554306847dAfDc285E455b",
            "2A06dF9f35E04F54a783D4bE6cF00d0B"
        };

        private int m_keyActualLength;

        private int m_keyMinLength = 8;
        private int m_keyMaxLength = 16;
        private int m_staticDescriptorLength = 128;
        /// <summary>
        /// Only the three-argument constructor keeps this default; the others overwrite it through
        /// GetRandomDirection.
        /// </summary>
        protected Directions m_direction = Directions.Right | Directions.Horizontal;
        private RandomNumberGenerator m_random = RandomNumberGenerator.Create();
        #endregion


        #region Public Properties
        public int KeyMinLength { get { return m_keyMinLength; } set { m_keyMinLength = value; } }

        public int KeyMaxLength { get { return m_keyMaxLength; } set { m_keyMaxLength = value; } }

        public Directions Direction { get { return m_direction; } set { m_direction = value; } }

        public int ActualKeyLength { get { return m_keyActualLength; } set { m_keyActualLength = value; } }

        public int StaticDescriptorLength { get { return m_staticDescriptorLength; } set { m_staticDescriptorLength = value; } }

        protected int ArrayIndex { get; set; }

        protected int MarkerIndex { get; set; }
        public string Key { get; set; }

        public string KeyDescriptor { get; set; }
        #endregion

        #region Constructors
        public RandomKey()
        {
            KeyMinLength = 8;
            KeyMaxLength = 16;
            StaticDescriptorLength = 128;
            GetRandomDirection();
        }

        /// <summary>
        /// Equal minimum and maximum pin the length: NextRandom(n, n) has range 0 and returns n.
        /// </summary>
        public RandomKey( int actualLength, int descriptorLength )
        {
            KeyMinLength = actualLength;
            KeyMaxLength = actualLength;
            ActualKeyLength = actualLength;
            StaticDescriptorLength = descriptorLength;
            GetRandomDirection();
        }

        public RandomKey( int minLength, int maxLength, int descriptorLength )
        {
            KeyMinLength = minLength;
            KeyMaxLength = maxLength;
            StaticDescriptorLength = descriptorLength;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Enum.IsDefined with an int accepts only a single declared member's value, so a
        /// combination such as 3 returns defaultValue.
        /// </summary>
        public T IntToEnum<T>( int value, T defaultValue )
        {
            return Enum.IsDefined(typeof(T), value) ? (T)(object)value : defaultValue;
        }

        public T StringToEnum<T>( string value, T defaultValue )
        {
            return Enum.IsDefined(typeof(T), value) ? (T)Enum.Parse(typeof(T), value, true) : defaultValue;
        }

        public void BuildKey()
        {
            // The upper bound is exclusive, so the defaults 8 and 16 give lengths 8 to 15.
            ActualKeyLength = NextRandom(KeyMinLength, KeyMaxLength);
            ArrayIndex = NextRandom(0, m_markers.Length);
            MarkerIndex = NextRandom(0, m_markers[0].Length);
            ConstructKey();
        }

        /// <summary>
        /// Returns a value in [minValue, maxValue); a range of 0 or 1 returns minValue without
        /// drawing any bytes.
        /// </summary>
        private int NextRandom( int minValue, int maxValue )
        {
            if (minValue > maxValue)
            {
                throw new ArgumentOutOfRangeException("minValue");
            }
            long range = (long)maxValue - minValue;
            if (range <= 1)
            {
                return minValue;
            }
            ulong bucket = 0x100000000UL;
            // limit is the largest multiple of range not above 2^32; higher draws are retried to
            // keep the modulo unbiased. For range 3, 2^32 mod 3 is 1, so only 4294967295 is
            // retried.
            ulong limit = bucket - bucket % (ulong)range;
            byte[] buffer = new byte[4];
            while (true)
            {
                m_random.GetBytes(buffer);
                uint value = BitConverter.ToUInt32(buffer, 0);
                if (value < limit)
                {
                    return (int)(minValue + (long)(value % (ulong)range));
                }
            }
        }

        private Directions GetRandomDirection()
        {
            Directions result = Directions.None;
            result |= IntToEnum( NextRandom(1, 3), Directions.Right );
            // Draws 4 to 7; only 4 is defined (Up), so 5, 6 and 7 fall back to Down.
            result |= IntToEnum( NextRandom(4, 8), Directions.Down );
            // Draws 16 to 64; only 32 and 64 give Vertical and Diagonal, and every other draw
            // gives Horizontal, 47 times in 49.
            result |= IntToEnum( NextRandom(16, 65), Directions.Horizontal );
            // RowIncrement is added half the time. The result always holds one left/right flag,
            // one up/down flag and one axis flag, so it passes ReasonableDirection.
            result |= (NextRandom(0, 2) == 1 ? 0 : Directions.RowIncrement);
            Direction = result;
            return result;
        }

        public bool ReasonableDirection()
        {
            //if horizontal, only one left/right
            //if vertical, only one up/down
            //if diagonal, one left/right, one up/down
            //only one of horizontal, vertical and diagonal may be used
            bool result = true;
            int numDir = 0;
            int numLeftRight = 0;
            int numUpDown = 0;
            numDir += HasDirection(Directions.Horizontal) ? 1 : 0;
            numDir += HasDirection(Directions.Vertical) ? 1 : 0;
            numDir += HasDirection(Directions.Diagonal) ? 1 : 0;
            result = numDir == 1;
            if (result)
            {
                numLeftRight += HasDirection(Directions.Left) ? 1 : 0;
                numLeftRight += HasDirection(Directions.Right) ? 1 : 0;
                numUpDown += HasDirection(Directions.Up) ? 1 : 0;
                numUpDown += HasDirection(Directions.Down) ? 1 : 0;
                // Only the flag group that matters for the axis is checked, so Right | Up | Down |
                // Horizontal passes.
                if (HasDirection(Directions.Horizontal))
                {
                    result = numLeftRight == 1;
                }
                else if (HasDirection(Directions.Vertical))
                {
                    result = numUpDown == 1;
                }
                else
                {
                    result = numLeftRight == 1 && numUpDown == 1;
                }
            }
            return result;
        }

        //if up and left given, means markers go backwards up and left
        //horizontal and vertical are mutually exclusive
        //only horizontal uses the row increment
        private void ConstructKey()
        {

            #region Guard
            if (!ReasonableDirection())
            {
                throw new Exception("The specified Direction value indicates either both left and right, or both up and down.");
            }
            #endregion
            #region Variables and Initializations
            // Per-character steps: dirRow moves between rows and dirCol along a row, with 0
            // meaning that coordinate stays fixed.
            int dirRow = 0;
            int dirCol = 1;
            bool useRowIncrement = false;
            if (HasDirection(Directions.Horizontal))
            {
                dirCol = HasDirection(Directions.Left) ? -1 : 1;
                useRowIncrement = HasDirection(Directions.RowIncrement);
            }
            else if (HasDirection(Directions.Vertical))
            {
                dirRow = HasDirection(Directions.Up) ? -1 : 1;
                dirCol = 0;
            }
            else
            {
                dirRow = HasDirection(Directions.Up) ? -1 : 1;
                dirCol = HasDirection(Directions.Left) ? -1 : 1;
            }
            // max is the last index in the travel direction and min is the wrap target; going
            // backwards swaps them, so with dirCol -1 on 32-character rows column 0 is followed by
            // column 31.
            int maxRow = (dirRow == -1 ? 0 : m_markers.Length - 1);
            int minRow = (dirRow == -1 ? m_markers.Length - 1 : 0);
            int maxCol = (dirCol == -1 ? 0 : m_markers[0].Length - 1);
            int minCol = (dirCol == -1 ? m_markers[0].Length - 1 : 0);
            int curMarker = ArrayIndex;
            int curPos = MarkerIndex;
            StringBuilder strBuilder = new StringBuilder("");
            #endregion
            for (int i = 0; i < ActualKeyLength; i++)
            {
                strBuilder.Append(m_markers[curMarker][curPos]);
                // Wraps after reading at maxCol; with dirCol 0 (Vertical) the column never
                // changes.
                curPos = dirCol != 0 && curPos == maxCol ? minCol : curPos + dirCol;
                curMarker = dirRow != 0 && curMarker == maxRow ? minRow : curMarker + dirRow;
                // After the column wraps to minCol, RowIncrement moves one row forward regardless
                // of Up, wrapping at the last row. With Right | Horizontal | RowIncrement starting
                // at row 10, column 31, the walk reads that character and then continues at row 0,
                // column 0.
                if (useRowIncrement && curPos == minCol)
                {
                    curMarker = curMarker == maxRow ? minRow : curMarker + 1;
                }
            }
            Key = strBuilder.ToString();
        }

        private bool HasDirection( Directions direction )
        {
            // True only when all bits of the argument are set, so None always matches.
            return (Direction & direction) == direction;
        }

        public string GetKeyDescriptor()
        {
            #region Detailed Descriptor Key Notes
            /* Segmentation (comma separated, then padded)
             * KeyLength
             * ArrayIndex, the row we start on
             * MarkerIndex, where we start on the row/Array Index
             * Direction: the direction we are traveling
            */
            #endregion
            StringBuilder strBuilder = new StringBuilder();
            // Length 12, row 3, column 17 and Right | Down | Horizontal (26) give "12,3,17,26,",
            // which is 11 characters, followed by 117 padding characters for a length of 128.
            strBuilder.AppendFormat("{0},", ActualKeyLength);
            strBuilder.AppendFormat("{0},", ArrayIndex);
            strBuilder.AppendFormat("{0},", MarkerIndex);
            strBuilder.AppendFormat("{0},", (int)Direction);
            strBuilder.Append(MakePadding(strBuilder.Length));
            KeyDescriptor = strBuilder.ToString();
            return KeyDescriptor;
        }

        private string MakePadding( int currLength )
        {
            // Throws when the header already fills the length, so a returned descriptor is exactly
            // StaticDescriptorLength long.
            int remaining = StaticDescriptorLength - currLength;
            if (remaining <= 0)
            {
                throw new Exception("Descriptor string is already longer than the value indicated by the static descriptor length.");
            }
            StringBuilder strBuilder = new StringBuilder("");
            // Each "N" GUID adds 32 hex characters and no commas; 117 characters need four GUIDs,
            // cut by 11.
            while (strBuilder.Length < remaining)
            {
                strBuilder.Append(Guid.NewGuid().ToString("N"));
            }
            return strBuilder.ToString().Substring(0, remaining);
        }

        public void BuildKey( string descriptor )
        {
            //clean out any properties that might have stuff
            Key = "";
            KeyDescriptor = descriptor;
            ActualKeyLength = 0;
            ArrayIndex = -1;
            MarkerIndex = -1;
            Direction = Directions.None;
            // A descriptor of any other length leaves Key empty, with the fields reset above.
            if (descriptor.Length == StaticDescriptorLength)
            {
                // Padding lands after field 3; fewer than four fields throws
                // IndexOutOfRangeException, and an unparsable field keeps its reset value.
                string[] values = descriptor.Split( ',' );
                int iParse;
                if (Int32.TryParse(values[0], out iParse))
                {
                    ActualKeyLength = iParse;
                }
                if (Int32.TryParse(values[1], out iParse))
                {
                    ArrayIndex = iParse;
                }
                if (Int32.TryParse(values[2], out iParse))
                {
                    MarkerIndex = iParse;
                }
                if (Int32.TryParse(values[3], out iParse))
                {
                    // Unreasonable flag combinations make ConstructKey throw.
                    Direction = (Directions)iParse;
                }
                //satisfy minimal needs
                if (ActualKeyLength > 0 && ArrayIndex >= 0 && MarkerIndex >= 0 && Direction != Directions.None)
                {
                    // The key length comes from the descriptor; KeyMinLength and KeyMaxLength are
                    // not consulted.
                    ConstructKey();
                }
            }

        }
        #endregion
    }
}

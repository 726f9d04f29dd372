/*
 * Declares direction values twice: DirectionOrdinal numbers them in sequence, while the [Flags]
 * Directions enum uses powers of two so several can combine into one value.
 */
using System;

namespace RandomKey
{
    public enum DirectionOrdinal
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 3,
        Down = 4,
        Horizontal = 5,
        Vertical = 6,
        Diagonal = 7,
        RowIncrement = 8,
    };
    [Flags]
    public enum Directions
    {
        None = 0,
        Left = 1,
        Right = 2,
        Up = 4,
        Down = 8,
        Horizontal = 16,
        Vertical = 32,
        Diagonal = 64,
        RowIncrement = 128,
    };
}

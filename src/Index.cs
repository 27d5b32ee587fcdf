/*
 * Defines the board cell coordinate and the shared enums for block colour, item, match shape and
 * item combination.
 */
using System;

namespace RALNEZO.MatchPuzzle.Base
{
    // 보드의 칸 (row 0이 맨 위)
    [Serializable]
    public struct Index
    {
        public int row;
        public int column;

        public Index(int row, int column)
        {
            this.row = row;
            this.column = column;
        }
    }

    /// <summary>
    /// Block.SetRandomType casts Random.Range(0, 5), so these colours must keep the values 0 to 4.
    /// </summary>
    public enum BlockType
    {
        Red,
        Yellow,
        Green,
        Blue,
        Purple,
    };

    // 순서가 우선순위 (MatchContainer가 비교함)
    public enum ItemType
    {
        /// <summary>
        /// Player's board dump indexes " |-#*" by this value: None prints as a space, then |, -, #,
        /// *.
        /// </summary>
        None,
        Vertical,
        Horizontal,
        Box,
        Ultimate,
    };

    public enum MatchType
    {
        None,
        Match3Horizontal,
        Match3Vertical,
        Match4Horizontal,
        Match4Vertical,
        MatchBoth,
        Match5,
    };

    public enum ItemCombineType
    {
        None,
        Both,
        BoxAndBoth,
        BoxAndBox,
        Ultimate,
        UltimateAndBoth,
        UltimateAndBox,
        UltimateAndUltimate,
    };
}

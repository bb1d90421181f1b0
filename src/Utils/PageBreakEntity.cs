/*
 * Mutable holder pairing two integers, Index and RowIndex, with no validation.
 */
namespace SpireDemo01.Utils;

public class PageBreakEntity
{
    public int Index { get; set; }

    /// <summary>
    /// 行索引
    /// </summary>
    public int RowIndex { get; set; }
}

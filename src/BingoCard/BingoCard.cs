using System;
using System.Collections.Generic;

namespace BingoCard {
    /// <summary>
    /// None marks an empty line. The other values name the row, the column and the two main
    /// diagonals.
    /// </summary>
    public enum LineAxis {
		None, Horizontal, Vertical, DiagonalTopLeft, DiagonalTopRight
	}

    /// <summary>
    /// ItemIndex must equal the item's row-major position in the card, because lines are found from
    /// it.
    /// </summary>
    public interface IBingoItem {
        int ItemIndex { get; }
        bool IsCompleted { get; }

        event Action<IBingoItem> OnCompleted;
    }
}

/// <summary>
/// Grid of items stored row-major, where index = row * Width + column. It raises OnLineCompleted
/// when an item completes a line.
/// </summary>
public class BingoCard<T> where T: BingoCard.IBingoItem {
    public class BingoLine {
        T[] items;

        /// <summary>
        /// Empty line on axis None with index -1. It has no items, so its IsCompleted returns true.
        /// </summary>
        public BingoLine() : this(BingoCard.LineAxis.None, -1, new T[0]) { }

        public BingoLine(BingoCard.LineAxis axis, int index, T[] items) {
            Axis = axis;
            LineIndex = index;
            this.items = items;
        }

        public int LineIndex { get; private set; }

        public BingoCard.LineAxis Axis { get; private set; }

        /// <summary>
        /// Every item in the line must be non-null, because each one is read.
        /// </summary>
        public bool IsCompleted { get {
            for (int i = 0; i < items.Length; i++) {
                if (!items[i].IsCompleted) {
                    return false;
                }   
            }
            return true;
        } }

        public IEnumerable<T> LineItems { get { return items; } }
        public int Length { get { return items.Length; } }
    }

    public event Action<BingoLine> OnLineCompleted;

    public BingoCard(int width, int height, T[] itemArray) {
        Width = width;
        Height = height;

        // The array is always Width*Height long. Missing positions stay default(T), and extra
        // input items are ignored.
        this.itemArray = new T[width*height];
        for (int i = 0; i < this.itemArray.Length; i++) {
            if (itemArray.HasIndex(i)) {
                this.itemArray[i] = itemArray[i];
                this.itemArray[i].OnCompleted += ItemCompletedHandler;
            }
        }
    }

    /// <summary>
    /// Raises the event once for every completed line through the item, up to four: row, column and
    /// both diagonals.
    /// </summary>
    void ItemCompletedHandler(BingoCard.IBingoItem item) {
        var completedLines = GetCompletedLines(item.ItemIndex);
        if (OnLineCompleted != null) {
            for (int i = 0; i < completedLines.Length; i++) {
                OnLineCompleted(completedLines[i]);
            }
        }
    }

    public int Width { get; private set; }
    public int Height { get; private set; }


    T[] itemArray;
    public IEnumerable<T> Items { get { return itemArray; } }
    public int ItemCount { get { return itemArray.Length; } }

    public T GetItem(int index) {
        if (itemArray.HasIndex(index)) {
            return itemArray[index];
        } else {
            return default(T);
        }
    }

    /// <summary>
    /// For example, with Width 5, row 2 and column 3 give index 13.
    /// </summary>
    public T GetItem(int rowIndex, int columnIndex) {
        return GetItem(rowIndex * Width + columnIndex);
    }

    /// <summary>
    /// Diagonals exist only on square cards. lineIndex is ignored for diagonals.
    /// </summary>
    public BingoLine GetBingoLine(BingoCard.LineAxis axis, int lineIndex) {
        if (axis == BingoCard.LineAxis.Vertical && lineIndex >= Width) {
            throw new IndexOutOfRangeException();
        }
        if (axis == BingoCard.LineAxis.Horizontal && lineIndex >= Height) {
            throw new IndexOutOfRangeException();
        }
        if ((axis == BingoCard.LineAxis.DiagonalTopLeft || axis == BingoCard.LineAxis.DiagonalTopRight) && Width != Height) {
            throw new IndexOutOfRangeException();
        }

        T[] itemArray;

        if (axis == BingoCard.LineAxis.Horizontal) {
            itemArray = new T[Width];
            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = GetItem(lineIndex * Width + i);
            }
        } else if (axis == BingoCard.LineAxis.Vertical) {
            itemArray = new T[Height];
            for (int i = 0; i < itemArray.Length; i++) {
                itemArray[i] = GetItem(i * Width + lineIndex);
            }
        } else if (axis == BingoCard.LineAxis.DiagonalTopLeft) {
            itemArray = new T[Width];
            for (int i = 0; i < itemArray.Length; i++) {
                // Steps of Width+1 walk the main diagonal. For Width 3 this gives 0, 4 and 8.
                itemArray[i] = GetItem(i * (Width + 1));
            }
        } else if (axis == BingoCard.LineAxis.DiagonalTopRight) {
            itemArray = new T[Width];
            for (int i = 0; i < itemArray.Length; i++) {
                // Steps of Width-1, starting at Width-1, walk the anti-diagonal. For Width 3 this
                // gives 2, 4 and 6.
                itemArray[i] = GetItem((i + 1) * (Width - 1));
            }
        } else {
            return new BingoLine();
        }

        var line = new BingoLine (axis, lineIndex, itemArray);
        return line;
    }
        
    /// <summary>
    /// For diagonal axes lineIndex stays 0. None returns an empty line.
    /// </summary>
    public BingoLine GetBingoLine(BingoCard.LineAxis axis, T item) {
        var itemIndex = item.ItemIndex;
        var rowIndex = itemIndex / Width;
        var columnIndex = itemIndex - rowIndex * Width;

        var lineIndex = 0;
        switch (axis) {
        case BingoCard.LineAxis.Horizontal:
            lineIndex = rowIndex;
            break;

        case BingoCard.LineAxis.Vertical:
            lineIndex = columnIndex;
            break;
        }

        return GetBingoLine(axis, lineIndex);
    }

    /// <summary>
    /// An index outside the card yields no lines.
    /// </summary>
    public BingoLine[] GetCompletedLines(int itemIndex) {
        if (!itemArray.HasIndex(itemIndex)) {
            return new BingoLine[0];
        }

        var rowIndex = itemIndex / Width;
        var columnIndex = itemIndex - rowIndex * Width;

        var lineList = new List<BingoLine>();

        var itemRowLine = GetBingoLine(BingoCard.LineAxis.Horizontal, rowIndex);
        if (itemRowLine.IsCompleted) {
            lineList.Add(itemRowLine);
        }

        var itemColumnLine = GetBingoLine(BingoCard.LineAxis.Vertical, columnIndex);
        if (itemColumnLine.IsCompleted) {
            lineList.Add(itemColumnLine);
        }

        if (Width == Height && CheckIsTopLeftDiagonalItem(rowIndex, columnIndex)) {
            var itemTopLeftDiagonalLine = GetBingoLine(BingoCard.LineAxis.DiagonalTopLeft, 0);
            if (itemTopLeftDiagonalLine.IsCompleted) {
                lineList.Add(itemTopLeftDiagonalLine);
            }
        }

        if (Width == Height && CheckIsTopRightDiagonalItem(rowIndex, columnIndex)) {
            var itemRopRightDiagonalLine = GetBingoLine(BingoCard.LineAxis.DiagonalTopRight, 0);
            if (itemRopRightDiagonalLine.IsCompleted) {
                lineList.Add(itemRopRightDiagonalLine);
            }
        }

        return lineList.ToArray();
    }

    /// <summary>
    /// Lines come in order: rows, then columns, then the two diagonals on square cards. A 3x3 card
    /// gives 8 lines.
    /// </summary>
    public BingoLine[] GetAllBingoLines() {
        var lineArray = new BingoLine[Width+Height+(Width == Height ? 2 : 0)];

        var lineArrayIndex = 0;

        for (int i = 0; i < Height; i++) {
            lineArray[lineArrayIndex++] = GetBingoLine(BingoCard.LineAxis.Horizontal, i);
        }

        for (int i = 0; i < Width; i++) {
            lineArray[lineArrayIndex++] = GetBingoLine(BingoCard.LineAxis.Vertical, i);
        }

        if (Width == Height) {
            lineArray[lineArrayIndex++] = GetBingoLine(BingoCard.LineAxis.DiagonalTopLeft, 0);
            lineArray[lineArrayIndex++] = GetBingoLine(BingoCard.LineAxis.DiagonalTopRight, 0);
        } 

        return lineArray;
    }

    bool CheckIsTopLeftDiagonalItem(int rowIndex, int columnIndex) {
        return rowIndex == columnIndex;
    }    

    bool CheckIsTopRightDiagonalItem(int rowIndex, int columnIndex) {
        // For Width 3, the cells (0,2), (1,1) and (2,0) match.
        return (rowIndex + columnIndex) == Width - 1;
    }    
}

/*
 * Holds display colors, a read-only flag, and mutable state for in-place editing and for dragging
 * rows: the drag box recorded at mouse-down plus the source and drop row indexes. It draws nothing
 * itself; code using it reads and writes these members.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Syvilin.Bat1.Ui
{
    public class CategoryBaseControl
    {
        public const int VerticalScrollIndent = 35;
        public readonly Color DeleteColor = Color.LightGray;
        public readonly Color DeleteColorHover = Color.Red;
        public readonly Color EditColor = Color.LightGray;
        public readonly Color EditColorHover = Color.Black;
        public readonly Color DefaultSelectionColor = Color.White;

        public readonly Color RowBackground = ColorTranslator.FromHtml("#F5F6F7");
        public readonly Color RowAlternateBackground = ColorTranslator.FromHtml("#FDFDFD");

        public CategoryBaseControl(bool readOnly)
        {
            ReadOnly = readOnly;
        }

        /// <summary>
        /// Set only by the constructor.
        /// </summary>
        public bool ReadOnly { get; private set; }

        public DataGridViewTextBoxEditingControl CurrentEdittingControl { get; set; }
        public Rectangle DragBoxFromMouseDown { get; set; }
        public int RowIndexFromMouseDown { get; set; }
        public int RowIndexOfItemUnderMouseToDrop { get; set; }
    }
}

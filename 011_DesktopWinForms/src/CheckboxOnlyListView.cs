/*
 * Stops a checkbox ListView from toggling an item when the user clicks or double-clicks away from
 * its checkbox. On each left press, the window procedure records the item under the pointer, its
 * check state, and whether the press hit the checkbox. After the native control handles the
 * release, double-click, cancel or capture change, any toggle from a non-checkbox click is
 * reverted and the recorded state is cleared.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Desktop.WinForms;

public sealed class CheckboxOnlyListView : ListView
{
    private const int MouseLeftButtonDown = 0x0201;
    private const int MouseLeftButtonUp = 0x0202;
    private const int MouseLeftButtonDoubleClick = 0x0203;
    private const int CancelMode = 0x001F;
    private const int CaptureChanged = 0x0215;

    private ListViewItem? _clickedItem;
    private bool _checkedBeforeClick;
    private bool _clickStartedOnCheckbox;

    protected override void WndProc(ref Message message)
    {
        if (message.Msg == MouseLeftButtonDown)
            BeginMouseClick(message);

        // A double-click records fresh state and keeps it, so the following button-up reverts once
        // more and then clears it.
        if (message.Msg == MouseLeftButtonDoubleClick)
        {
            BeginMouseClick(message);
            base.WndProc(ref message);
            RestoreNonCheckboxToggle();
            return;
        }

        if (message.Msg == MouseLeftButtonUp)
        {
            base.WndProc(ref message);
            RestoreNonCheckboxToggle();
            ResetMouseClick();
            return;
        }

        if (message.Msg == CancelMode || message.Msg == CaptureChanged)
        {
            base.WndProc(ref message);
            RestoreNonCheckboxToggle();
            ResetMouseClick();
            return;
        }

        base.WndProc(ref message);
    }

    private void BeginMouseClick(Message message)
    {
        var point = PointFromMessage(message);
        var hitTest = HitTest(point);
        _clickedItem = hitTest.Item;
        _checkedBeforeClick = _clickedItem?.Checked ?? false;
        _clickStartedOnCheckbox = (hitTest.Location & ListViewHitTestLocations.StateImage) != 0;
    }

    private void RestoreNonCheckboxToggle()
    {
        if (_clickStartedOnCheckbox)
            return;

        // Checking the item's ListView skips items that were removed from this list between the
        // press and the release.
        if (_clickedItem?.ListView == this && _clickedItem.Checked != _checkedBeforeClick)
            _clickedItem.Checked = _checkedBeforeClick;
    }

    private void ResetMouseClick()
    {
        _clickedItem = null;
        _checkedBeforeClick = false;
        _clickStartedOnCheckbox = false;
    }

    /// <summary>
    /// Each 16-bit half of LParam is cast to short, so points left of or above the client area come
    /// out negative; for example, a low word of 0xFFFF gives x = -1.
    /// </summary>
    private static Point PointFromMessage(Message message)
    {
        var value = message.LParam.ToInt64();
        var x = unchecked((short)(value & 0xFFFF));
        var y = unchecked((short)((value >> 16) & 0xFFFF));
        return new Point(x, y);
    }
}

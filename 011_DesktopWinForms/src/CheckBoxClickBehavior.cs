/*
 * Lets a checkbox TreeView change a node's check state by mouse only when the pointer is over the
 * checkbox itself; keyboard and code-driven changes are not affected.
 */
using System;
using System.Windows.Forms;

namespace Desktop.WinForms;

public static class CheckBoxClickBehavior
{
    public static void EnforceCheckboxOnlyMouseToggles(TreeView treeView)
    {
        ArgumentNullException.ThrowIfNull(treeView);
        if (!treeView.CheckBoxes)
            throw new ArgumentException("The TreeView must have checkboxes enabled.", nameof(treeView));

        treeView.BeforeCheck += (_, e) =>
        {
            if (e.Action != TreeViewAction.ByMouse)
                return;

            var hitTest = treeView.HitTest(treeView.PointToClient(Cursor.Position));
            if ((hitTest.Location & TreeViewHitTestLocations.StateImage) == 0)
                e.Cancel = true;
        };
    }
}

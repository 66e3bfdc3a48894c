/*
 * Delegate signature for ProgressChanged events, taking a sender and progress data.
 */
namespace Bat2.Module.Connection
{
    public delegate void ProgressChangedEventHandler(object sender, ProgressChangedEventArgs e);
}

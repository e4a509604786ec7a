/*
 * Declares shared GUI vocabulary: message box exit codes, a screen corner for notifications, and
 * delegate signatures for handlers raised by message boxes, timers, selections, buttons, screens
 * and notifications.
 */
using System;

namespace Shared.GUI2D
{
    //This enum is used to determine the exit state of a message box
    public enum MessageBoxExitMessage
    {
        Ok = 0,
        Yes = 1,
        No = 2,
        Accept = 3,
        Cancel = 4,
        Invalid = 5,
    }

    public enum NotificationScreenPos
    {
        /// <summary>
        /// The only placement value defined; it takes the implicit value 0.
        /// </summary>
        BottomRight,
    }

    public delegate void OnExitMessageBox(object sender, MessageBoxExitArgs args);
    public delegate void OnTimerReachedZero(object sender, EventArgs args);
    public delegate void OnSelectedElemChange(object sender, EventArgs args);
    public delegate void OnButtonPressed(object sender, EventArgs args);
    
    public delegate void ScreenDelegate(Screen sender);
    public delegate void NotificationDelegate(Notification sender);

}

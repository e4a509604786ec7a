/*
 * Event arguments carrying the message a message box was exited with.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

using Shared.Input;

namespace Shared.GUI2D
{
    public class MessageBoxExitArgs : EventArgs
    {
        public MessageBoxExitMessage exitMessage;
    }
}

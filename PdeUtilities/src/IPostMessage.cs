/*
 * Declares three DisplayMessage overloads that post a titled message, modal or not, with optional
 * size and icon values.
 */
using System;
using System.Windows.Forms;

namespace PdeUtilities
{
    public interface IPostMessage
    {
        void DisplayMessage(String title, String message, Boolean isModal, int width, int height, int icon);
        void DisplayMessage(String title, String message, Boolean isModal, int icon);
        void DisplayMessage(String title, String message, Boolean isModal);
    }
}

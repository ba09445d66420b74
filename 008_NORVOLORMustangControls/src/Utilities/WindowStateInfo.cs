/*
 * Holds a window's left, top, width, height and WindowState as plain read-write values, with no
 * validation and no change notification.
 */
using System.Windows;

namespace NORVOLOR.Mustang.Controls.Utilities
{
    public class WindowStateInfo
    {
        #region Data members

        double left;
        double top;
        double width;
        double height;
        WindowState state;

        #endregion //Data members

        #region Construction

        /// <summary>
        /// State starts as Normal, while the four doubles keep their default of 0 until assigned.
        /// </summary>
        public WindowStateInfo()
        {
            state = WindowState.Normal;
        }

        #endregion //Construction

        #region Public Properties

        public double Left
        {
            get { return left; }
            set { left = value; }
        }

        public double Top
        {
            get { return top; }
            set { top = value; }
        }

        public double Width
        {
            get { return width; }
            set { width = value; }
        }

        public double Height
        {
            get { return height; }
            set { height = value; }
        }

        public WindowState State
        {
            get { return state; }
            set { state = value; }
        }

        #endregion //Public Properties
    }
}

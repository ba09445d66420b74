/*
 * Hands out WPF Cursor objects by name, mixing built-in system cursors with custom cursors built
 * from resource byte arrays. Each public property asks EnsureCursor for a CursorType. The first
 * request creates the cursor through LoadCursor and stores it in the static cursors dictionary,
 * and later requests return that same stored instance. LoadCursor maps each CursorType either to a
 * System.Windows.Input.Cursors member or to a CursorResources byte array, which the byte-array
 * overload turns into a Cursor by reading it through a MemoryStream.
 */
using System.Collections.Generic;
using System.IO;
using System.Windows.Input;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// This is a static class that is used to manage the mouse cursors used in the application.
    /// </summary>
    static public class Cursors
    {
        /// <summary>
        /// Lazy cache lookup. If LoadCursor throws, for example on resource bytes that are not a
        /// valid cursor, nothing is stored, so the next request for that type tries again.
        /// </summary>
        private static Cursor EnsureCursor(CursorType cursor)
        {
            if (!cursors.ContainsKey(cursor))
            {
                cursors.Add(cursor, LoadCursor(cursor));
            }

            return cursors[cursor];
        }

        /// <summary>
        /// Built-in cursors are written with the full System.Windows.Input prefix because, inside
        /// this namespace, plain Cursors resolves to this class. Arrow, No, Text and the drawing
        /// and imaging cursors come from resources rather than from the system set.
        /// </summary>
        private static Cursor LoadCursor(CursorType cursor)
        {
            switch (cursor)
            {
                case CursorType.Angle:
                    return LoadCursor(CursorResources.Angle);
                case CursorType.AppStarting:
                    return System.Windows.Input.Cursors.AppStarting;
                case CursorType.Arrow:
                    return LoadCursor(CursorResources.Arrow);
                case CursorType.ArrowCD:
                    return System.Windows.Input.Cursors.ArrowCD;
                case CursorType.BlackLevel:
                    return LoadCursor(CursorResources.CursorBlack);
                case CursorType.Caliper:
                    return LoadCursor(CursorResources.Caliper);
                case CursorType.Cross:
                    return System.Windows.Input.Cursors.Cross;
                case CursorType.Ellipse:
                    return LoadCursor(CursorResources.Ellipse);
                case CursorType.Gamma:
                    return LoadCursor(CursorResources.CursorGamma);
                case CursorType.Hand:
                    return System.Windows.Input.Cursors.Hand;
                case CursorType.Info:
                    return LoadCursor(CursorResources.Info);
                case CursorType.Help:
                    return System.Windows.Input.Cursors.Help;
                case CursorType.IBeam:
                    return System.Windows.Input.Cursors.IBeam;
                case CursorType.No:
                    return LoadCursor(CursorResources.No);
                case CursorType.None:
                    return System.Windows.Input.Cursors.None;
                case CursorType.Pan:
                    return LoadCursor(CursorResources.Pan);
                case CursorType.Pen:
                    return System.Windows.Input.Cursors.Pen;
                case CursorType.PolyHandle:
                    return LoadCursor(CursorResources.PolyHandle);
                case CursorType.Rectangle:
                    return LoadCursor(CursorResources.Rectangle);
                case CursorType.Rotate:
                    return LoadCursor(CursorResources.EBSDRotationHandle);
                case CursorType.ScrollAll:
                    return System.Windows.Input.Cursors.ScrollAll;
                case CursorType.ScrollE:
                    return System.Windows.Input.Cursors.ScrollE;
                case CursorType.ScrollN:
                    return System.Windows.Input.Cursors.ScrollN;
                case CursorType.ScrollNE:
                    return System.Windows.Input.Cursors.ScrollNE;
                case CursorType.ScrollNS:
                    return System.Windows.Input.Cursors.ScrollNS;
                case CursorType.ScrollNW:
                    return System.Windows.Input.Cursors.ScrollNW;
                case CursorType.ScrollS:
                    return System.Windows.Input.Cursors.ScrollS;
                case CursorType.ScrollSE:
                    return System.Windows.Input.Cursors.ScrollSE;
                case CursorType.ScrollSW:
                    return System.Windows.Input.Cursors.ScrollSW;
                case CursorType.ScrollW:
                    return System.Windows.Input.Cursors.ScrollW;
                case CursorType.ScrollWE:
                    return System.Windows.Input.Cursors.ScrollWE;
                case CursorType.SizeAll:
                    return System.Windows.Input.Cursors.SizeAll;
                case CursorType.SizeNESW:
                    return System.Windows.Input.Cursors.SizeNESW;
                case CursorType.SizeNS:
                    return System.Windows.Input.Cursors.SizeNS;
                case CursorType.SizeNWSE:
                    return System.Windows.Input.Cursors.SizeNWSE;
                case CursorType.SizeWE:
                    return System.Windows.Input.Cursors.SizeWE;
                case CursorType.Text:
                    return LoadCursor(CursorResources.Text);
                case CursorType.UpArrow:
                    return System.Windows.Input.Cursors.UpArrow;
                case CursorType.Wait:
                    return System.Windows.Input.Cursors.Wait;
                case CursorType.WhiteLevel:
                    return LoadCursor(CursorResources.CursorWhite);
                case CursorType.Zoom:
                    return LoadCursor(CursorResources.Zoom);
                case CursorType.Histogram:
                    return LoadCursor(CursorResources.Histogram);
            }

            // Any CursorType without a case above falls back to the custom No cursor instead of
            // returning null.
            return LoadCursor(CursorResources.No);
        }

        /// <summary>
        /// The stream only wraps the given array; the using block disposes it as soon as the Cursor
        /// constructor returns.
        /// </summary>
        private static Cursor LoadCursor(byte[] bytes)
        {
            using (MemoryStream stream = new MemoryStream(bytes))
            {
                return new Cursor(stream);
            }
        }

        /// <summary>
        /// A built-in system cursor, cached like the rest, so repeated reads return one instance.
        /// </summary>
        static public Cursor AppStarting
        {
            get
            {
                return EnsureCursor(CursorType.AppStarting);
            }
        }

        /// <summary>
        /// Unlike most of the standard names here, Arrow is a custom cursor loaded from
        /// CursorResources.Arrow, not the system arrow.
        /// </summary>
        static public Cursor Arrow
        {
            get
            {
                return EnsureCursor(CursorType.Arrow);
            }
        }

        static public Cursor ArrowCD
        {
            get
            {
                return EnsureCursor(CursorType.ArrowCD);
            }
        }

        static public Cursor Cross
        {
            get
            {
                return EnsureCursor(CursorType.Cross);
            }
        }

        static public Cursor Hand
        {
            get
            {
                return EnsureCursor(CursorType.Hand);
            }
        }

        static public Cursor Help
        {
            get
            {
                return EnsureCursor(CursorType.Help);
            }
        }

        static public Cursor IBeam
        {
            get
            {
                return EnsureCursor(CursorType.IBeam);
            }
        }

        /// <summary>
        /// Also custom: No loads CursorResources.No, the same bytes LoadCursor uses as its fallback
        /// for unmapped types.
        /// </summary>
        static public Cursor No
        {
            get
            {
                return EnsureCursor(CursorType.No);
            }
        }

        /// <summary>
        /// The system None cursor, under which no pointer is drawn.
        /// </summary>
        static public Cursor None
        {
            get
            {
                return EnsureCursor(CursorType.None);
            }
        }

        static public Cursor Pen
        {
            get
            {
                return EnsureCursor(CursorType.Pen);
            }
        }

        /// <summary>
        /// The scroll and size cursors from here through SizeWE all pass straight through to their
        /// system counterparts.
        /// </summary>
        static public Cursor ScrollAll
        {
            get
            {
                return EnsureCursor(CursorType.ScrollAll);
            }
        }

        static public Cursor ScrollE
        {
            get
            {
                return EnsureCursor(CursorType.ScrollE);
            }
        }

        static public Cursor ScrollN
        {
            get
            {
                return EnsureCursor(CursorType.ScrollN);
            }
        }

        static public Cursor ScrollNE
        {
            get
            {
                return EnsureCursor(CursorType.ScrollNE);
            }
        }

        static public Cursor ScrollNS
        {
            get
            {
                return EnsureCursor(CursorType.ScrollNS);
            }
        }

        static public Cursor ScrollNW
        {
            get
            {
                return EnsureCursor(CursorType.ScrollNW);
            }
        }

        static public Cursor ScrollS
        {
            get
            {
                return EnsureCursor(CursorType.ScrollS);
            }
        }

        static public Cursor ScrollSE
        {
            get
            {
                return EnsureCursor(CursorType.ScrollSE);
            }
        }

        static public Cursor ScrollSW
        {
            get
            {
                return EnsureCursor(CursorType.ScrollSW);
            }
        }

        static public Cursor ScrollW
        {
            get
            {
                return EnsureCursor(CursorType.ScrollW);
            }
        }

        static public Cursor ScrollWE
        {
            get
            {
                return EnsureCursor(CursorType.ScrollWE);
            }
        }

        static public Cursor SizeAll
        {
            get
            {
                return EnsureCursor(CursorType.SizeAll);
            }
        }

        static public Cursor SizeNESW
        {
            get
            {
                return EnsureCursor(CursorType.SizeNESW);
            }
        }

        static public Cursor SizeNS
        {
            get
            {
                return EnsureCursor(CursorType.SizeNS);
            }
        }

        static public Cursor SizeNWSE
        {
            get
            {
                return EnsureCursor(CursorType.SizeNWSE);
            }
        }

        static public Cursor SizeWE
        {
            get
            {
                return EnsureCursor(CursorType.SizeWE);
            }
        }

        static public Cursor UpArrow
        {
            get
            {
                return EnsureCursor(CursorType.UpArrow);
            }
        }

        /// <summary>
        /// Wait is the last system cursor in this list; the properties from Pan onward are all
        /// loaded from resource bytes.
        /// </summary>
        static public Cursor Wait
        {
            get
            {
                return EnsureCursor(CursorType.Wait);
            }
        }

        static public Cursor Pan
        {
            get
            {
                return EnsureCursor(CursorType.Pan);
            }
        }

        static public Cursor Zoom
        {
            get
            {
                return EnsureCursor(CursorType.Zoom);
            }
        }

        /// <summary>
        /// Text is a custom cursor from CursorResources.Text, separate from the system IBeam, which
        /// has its own property above.
        /// </summary>
        static public Cursor Text
        {
            get
            {
                return EnsureCursor(CursorType.Text);
            }
        }

        static public Cursor Rectangle
        {
            get
            {
                return EnsureCursor(CursorType.Rectangle);
            }
        }

        static public Cursor Ellipse
        {
            get
            {
                return EnsureCursor(CursorType.Ellipse);
            }
        }

        static public Cursor Caliper
        {
            get
            {
                return EnsureCursor(CursorType.Caliper);
            }
        }

        static public Cursor Angle
        {
            get
            {
                return EnsureCursor(CursorType.Angle);
            }
        }

        /// <summary>
        /// BlackLevel, WhiteLevel and Gamma load the CursorBlack, CursorWhite and CursorGamma
        /// resources respectively.
        /// </summary>
        static public Cursor BlackLevel
        {
            get
            {
                return EnsureCursor(CursorType.BlackLevel);
            }
        }

        static public Cursor WhiteLevel
        {
            get
            {
                return EnsureCursor(CursorType.WhiteLevel);
            }
        }

        static public Cursor Gamma
        {
            get
            {
                return EnsureCursor(CursorType.Gamma);
            }
        }

        static public Cursor PolyHandle
        {
            get
            {
                return EnsureCursor(CursorType.PolyHandle);
            }
        }

        static public Cursor Info
        {
            get
            {
                return EnsureCursor(CursorType.Info);
            }
        }
        
        /// <summary>
        /// Rotate loads the EBSDRotationHandle resource, so the property name and the resource name
        /// differ.
        /// </summary>
        static public Cursor Rotate
        {
            get
            {
                return EnsureCursor(CursorType.Rotate);
            }
        }

        static public Cursor Histogram
        {
            get
            {
                return EnsureCursor(CursorType.Histogram);
            }
        }

        /// <summary>
        /// Cache shared by all properties. Although it is declared after them, it is initialised
        /// before EnsureCursor first reads it, because static field initialisers run before a
        /// static field is first accessed.
        /// </summary>
        static private Dictionary<CursorType, Cursor> cursors = new Dictionary<CursorType, Cursor>();

        /// <summary>
        /// Nested and private, so callers reach cursors only through the properties. Its members
        /// serve only as switch cases and cache keys, so their order and numeric values carry no
        /// meaning here.
        /// </summary>
        enum CursorType
        {
            None,
            No,
            Arrow,
            AppStarting,
            Cross,
            Help,
            IBeam,
            SizeAll,
            SizeNESW,
            SizeNS,
            SizeNWSE,
            SizeWE,
            UpArrow,
            Wait,
            Hand,
            Pen,
            ScrollNS,
            ScrollWE,
            ScrollAll,
            ScrollN,
            ScrollS,
            ScrollW,
            ScrollE,
            ScrollNW,
            ScrollNE,
            ScrollSW,
            ScrollSE,
            ArrowCD,
            Pan,
            Zoom,
            Text,
            Rectangle,
            Ellipse,
            Caliper,
            Angle,
            BlackLevel,
            WhiteLevel,
            Gamma,
            PolyHandle,
            Info,
            Rotate,
            Histogram
        }
    }
}

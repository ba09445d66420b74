/*
 * Provides a base for exporting a WPF element as an image. It lazily clones the original element
 * into Output, builds the element to render from it, and hosts that element in a hidden popup so
 * that layout and bindings run before export. Public interface members forward to protected
 * virtual or abstract members, which derived classes override to supply the clone, the settings,
 * the property page and the export type. The content aspect ratio is captured when the visual is
 * first built and then drives SetSize when proportions are kept. UnloadVisual closes and detaches
 * the hosting popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;

namespace NORVOLOR.Mustang.Controls.ExportImage
{
    /// <summary>
    /// Provides support for exporting <see cref="UIElement"/>s.
    /// </summary>
    /// <typeparam name="T">The type of <see cref="UIElement"/> being exported.</typeparam>
    public abstract class ImageExportBase<T> : ISupportExportImage, ISupportExportVisual where T : FrameworkElement
    {
        /// <summary>
        /// The element the export request came from; here it is only read, through Original, when
        /// it is passed to CloneViewer.
        /// </summary>
        readonly T original;
        /// <summary>
        /// Lazily created clone of the original; it stays null until Output is first read.
        /// </summary>
        T? output;
        /// <summary>
        /// Lazily built element that gets rendered; it stays null until Visual is first read.
        /// </summary>
        FrameworkElement? visual;
        /// <summary>
        /// Guards the lazy creation of output and visual. Visual reaches Output while holding this
        /// lock, which works because a C# lock is re-entrant on the same thread.
        /// </summary>
        private readonly object syncLock = new();

        /// <summary>
        /// Initializes a new instance of the ImageExportBase class.
        /// </summary>
        /// <param name="original">The original viewer sending the export request.</param>
        protected ImageExportBase(T original)
        {
            this.original = original;
        }

        /// <summary>
        /// Add a parent to the visual in order to ensure binding expressions are appropriately evaluated.
        /// </summary>
        /// <param name="visual">The visual to add a parent to.</param>
        static void AddParentAndUpdateBindings(FrameworkElement visual)
        {
            // A transparent, zero-opacity popup holding a hidden canvas gives the detached visual
            // a live visual tree without showing it, so bindings and layout can resolve.
            var popup = new Popup { AllowsTransparency = true, Opacity = 0 };
            var parent = new Canvas { Children = { visual }, Visibility = Visibility.Hidden };
            popup.Child = parent;
            popup.IsOpen = true;
            // Measures and arranges at the current ActualWidth and ActualHeight, so the visual
            // keeps the size it already had.
            visual.Measure(new(visual.ActualWidth, visual.ActualHeight));
            visual.Arrange(new(new Size(visual.ActualWidth, visual.ActualHeight)));

            // Pushes a nested dispatcher frame that keeps pumping messages until the first
            // LayoutUpdated. It then ends the frame from a Background-priority callback, so
            // pending work at higher priorities runs first. The method returns only after that.
            var renderFrame = new System.Windows.Threading.DispatcherFrame(true);
            EventHandler? layoutUpdated = null;
            layoutUpdated = (o, args) =>
            {
                // Unsubscribes on the first call, so the frame is ended only once.
                visual.LayoutUpdated -= layoutUpdated;
                _ = popup.Dispatcher.BeginInvoke(new Action(
                    () => renderFrame.Continue = false),
                    System.Windows.Threading.DispatcherPriority.Background);
            };
            visual.LayoutUpdated += layoutUpdated;
            System.Windows.Threading.Dispatcher.PushFrame(renderFrame);
        }


        /// <summary>
        /// Remove the parent from the visual, and unload bindings.
        /// </summary>
        /// <param name="visual">The visual to remove the parent from.</param>
        static void RemoveParentAndUnload(FrameworkElement visual)
        {
            // Does nothing unless the visual sits in the canvas-inside-popup arrangement built by
            // AddParentAndUpdateBindings.
            if (visual.Parent is not Canvas canvas || canvas.Parent is not Popup popup)
                return;
            popup.IsOpen = false;
            popup.Child = null;
        }

        protected T Original { get { return original; } }

        protected T Output
        {
            get
            {
                lock (syncLock)
                {
                    if (output is null)
                        output = CloneViewer(Original);
                    return output;
                }
            }
        }

        protected double OutputAspectRatio { get; private set; }

        /// <summary>
        /// Constructs a view to be displayed when requesting user input before exporting the image.
        /// </summary>
        /// <returns>An <see cref="ExportImageView"/> instance containing the options for exporting the <see cref="UIElement"/>.</returns>
        public virtual ExportImageView ConstructExportImageView()
        {
            return new(this);
        }

        /// <summary>
        /// Explicit interface members forward to protected ones, which keeps the contract off the
        /// public surface while letting derived classes override the behaviour.
        /// </summary>
        FrameworkElement ISupportExportVisual.Visual => Visual;
        void ISupportExportVisual.PrepareForPrinting() { PrepareForPrinting(); }
        void ISupportExportVisual.SaveAspectRatio() { SaveAspectRatio(); }
        void ISupportExportVisual.SetSize(double width, double height, bool preserveContentAspect) { SetSize(width, height, preserveContentAspect); }
        void ISupportExportVisual.UnloadVisual() { UnloadVisual(); }

        IExportImagePropertyPage ISupportExportImage.ConstructPropertyPage() { return ConstructPropertyPage(); }
        ExportImageSettings ISupportExportImage.ExportSettings => ExportSettings;
        bool ISupportExportImage.SupportsUseOriginalResolution => SupportsUseOriginalResolution;
        string ISupportExportImage.DefaultFilename => DefaultFilename;
        ExportType ISupportExportImage.ExportType => ExportType;

        protected abstract IExportImagePropertyPage ConstructPropertyPage();

        protected virtual string DefaultFilename { get { return string.Empty; } }

        protected abstract ExportImageSettings ExportSettings { get; }

        protected abstract ExportType ExportType { get; }

        protected virtual bool SupportsUseOriginalResolution { get { return false; } }

        protected FrameworkElement Visual
        {
            get
            {
                lock (syncLock)
                {
                    if (visual is null)
                    {
                        visual = ConstructVisualElement();
                        // Hosting comes before SaveAspectRatio because the ratio is read from
                        // Output's actual size, which only layout fills in. By default the visual
                        // is Output itself.
                        AddParentAndUpdateBindings(visual);
                        SaveAspectRatio();
                    }
                    return visual;
                }
            }
        }

        //Allows exporting from a different viewer - by default it assumes the same type.
        protected virtual FrameworkElement ConstructVisualElement()
        {
            return Output;
        }


        protected abstract T CloneViewer(T original);


        protected virtual double CalculateContentAspect()
        {
            // Height divided by width: an output 800 wide and 600 high gives 0.75. A zero width
            // yields infinity, or NaN when both dimensions are zero.
            var v = Output;
            return v.ActualHeight / v.ActualWidth;
        }


        protected virtual void SetSize(double width, double height, bool preserveContentAspect)
        {
            // Derived classes that report original-resolution support must override this method.
            if (SupportsUseOriginalResolution)
            {
                throw new NotSupportedException("This method does not provide support for export at original resolution. Please override in derived class.");
            }

            var v = Output;
            // NaN stands for an unspecified dimension. Without aspect preservation it falls back
            // to the current actual size, so width 500 with a NaN height keeps the actual height.
            if (!preserveContentAspect)
            {
                if (double.IsNaN(width))
                {
                    width = v.ActualWidth;
                }
                if (double.IsNaN(height))
                {
                    height = v.ActualHeight;
                }
            }
            else
            {
                // With neither dimension given there is nothing to derive from, so the size is
                // left unchanged.
                if (double.IsNaN(width) && double.IsNaN(height))
                {
                    return;
                }

                // With a ratio of 0.75, a width of 400 and a NaN height gives a height of 300. If
                // a height of 300 is given, the width becomes 400 and any supplied width is
                // ignored.
                if (double.IsNaN(height))
                {
                    height = width * OutputAspectRatio;
                }
                else
                {
                    // Assume height is set and has precedence
                    width = height / OutputAspectRatio;
                }
            }
            // Setting Width and Height on Output fixes its layout size; by default Output is the
            // same element as Visual.
            v.Width = width;
            v.Height = height;
        }


        /// <summary>
        /// Empty hook for derived classes to adjust the output before printing.
        /// </summary>
        protected virtual void PrepareForPrinting()
        {

        }


        /// <summary>
        /// Re-reads the ratio from the current actual size; SetSize uses whatever value was stored
        /// last.
        /// </summary>
        protected virtual void SaveAspectRatio()
        {
            OutputAspectRatio = CalculateContentAspect();
        }


        protected virtual void UnloadVisual()
        {
            // Goes through the Visual property, so if the visual has not been built yet, it is
            // built and hosted first and then removed from the popup.
            RemoveParentAndUnload(Visual);
        }

        protected static IEnumerable<DependencyProperty> WriteableDependencyProperties()
        {
            // Reflects over the public static fields of T and its base classes, keeps those typed
            // DependencyProperty, reads each field's value and drops read-only properties.
            return typeof(T)
                .GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy | BindingFlags.GetProperty)
                .Where(fi => fi.FieldType == typeof(DependencyProperty))
                .Select(fi => (DependencyProperty)fi.GetValue(null))
                .Where(dp => !dp.ReadOnly);
        }

        protected static void CopyPropertyValues(DependencyObject source, DependencyObject target, IEnumerable<DependencyProperty> propertiesToCopy)
        {
            // Copies only values that were set locally, bound, or supplied by the parent template;
            // anything else is left for the target to resolve on its own.
            foreach (var prop in propertiesToCopy)
            {
                // avoid the expensive process of evaluating setting for which we have no explicit value
                var valueSource = DependencyPropertyHelper.GetValueSource(source, prop);
                object unsetValue = DependencyProperty.UnsetValue;
                // For bound or template-supplied values, ReadLocalValue would return the binding
                // expression or nothing. The current computed value is copied instead, so the
                // target gets a fixed value rather than the binding.
                if (BindingOperations.IsDataBound(source, prop)
                    || valueSource.BaseValueSource == BaseValueSource.ParentTemplate
                    || valueSource.BaseValueSource == BaseValueSource.ParentTemplateTrigger)
                {
                    unsetValue = source.GetValue(prop);
                }
                else
                {
                    unsetValue = source.ReadLocalValue(prop);
                }

                // UnsetValue means the source has no such value, so the target keeps its own.
                if (unsetValue != DependencyProperty.UnsetValue)
                {
                    target.SetValue(prop, unsetValue);
                }
            }
        }
    }
}

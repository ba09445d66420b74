/*
 * Holds per-view state for showing a spectrum: the source adapter, optional spectrum data, an
 * optional WDS point, a style, and overrides for peak labels and user annotations. The annotation
 * and peak-label lists fall back to those of the source and spectrum data while no override is
 * set, so setting an override to null restores the fallback. The TryAdd, TryRemove and TryClear
 * methods use the same fallback, take the target list's write lock and report whether the list
 * could be changed. Most setters raise change notifications only when the value actually changes.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using NORVOLOR.Mustang.Collections;
using NORVOLOR.Mustang.Common;
using NORVOLOR.Mustang.Controls.Spectrum;
using NORVOLOR.Mustang.Data.Ed;
using NORVOLOR.Mustang.Data.Ed.Spectrum;
using NORVOLOR.Mustang.Data.Image.Annotations;
using NORVOLOR.Mustang.Wds.Data;

namespace NORVOLOR.Mustang.Controls
{
    public class SpectrumView : NotificationBase
    {
        /// <summary>
        /// Taken from the source when it implements ICommonSpectrumViewData; otherwise null until
        /// set.
        /// </summary>
        private ICommonSpectrumViewData spectrumData;

        /// <summary>
        /// Override for PeakLabels; null means SpectrumData.PeakLabels is used.
        /// </summary>
        private ILockingList<IPeakLabel> peakLabels;

        /// <summary>
        /// Override for UserAnnotations; null means SpectrumSource.UserAnnotations is used.
        /// </summary>
        private ILockingList<AnnotationBase> userAnnotations;

        private Style style;

        public SpectrumView()
        { }

        /// <summary>
        /// A null source, or one not implementing ICommonSpectrumViewData, leaves SpectrumData
        /// null.
        /// </summary>
        public SpectrumView(ISpectrumEntityAdapter source)
        {
            if (source != null)
            {
                if (source is ICommonSpectrumViewData spectrumData)
                {
                    this.spectrumData = spectrumData;
                }
            }

            this.SpectrumSource = source;
        }

        /// <summary>
        /// Runs the single-source constructor first, then records the WDS point, which has no
        /// public setter.
        /// </summary>
        public SpectrumView(ISpectrumEntityAdapter source, WdsPointContainerEntity wdsPointContainerEntity) : this(source)
        {
            this.WdsPoint = wdsPointContainerEntity;
        }

        public ISpectrumEntityAdapter SpectrumSource { get; }

        public ICommonSpectrumViewData SpectrumData
        {
            get => this.spectrumData;
            set
            {
                if (this.spectrumData == value)
                    return;

                this.spectrumData = value;
                this.RaisePropertyChanged();
                // PeakLabels can fall back to SpectrumData, so its value may have changed too.
                this.RaisePropertyChanged(nameof(this.PeakLabels));
            }
        }

        public WdsPointContainerEntity WdsPoint { get; private set; }

        public ILockingList<AnnotationBase> UserAnnotations
        {
            get
            {
                if (this.userAnnotations == null && this.SpectrumSource != null)
                {
                    return this.SpectrumSource.UserAnnotations;
                }

                return userAnnotations;
            }
            set
            {
                if (this.userAnnotations == value)
                    return;

                this.userAnnotations = value;
                this.RaisePropertyChanged();
            }
        }

        /// <summary>
        /// With no override, reports true whenever a source exists, without checking the source
        /// list's IsReadOnly.
        /// </summary>
        public bool CanModifyUserAnnotations
        {
            get
            {
                if (this.userAnnotations == null)
                {
                    return (this.SpectrumSource != null);
                }

                return !this.userAnnotations.IsReadOnly;
            }
        }

        /// <summary>
        /// Plain auto-property; setting it raises no change notification.
        /// </summary>
        public SpectrumDrawStyle? DrawStyleOverride { get; set; }

        private bool drawWithSplitGeometry;

        public bool DrawWithSplitGeometry
        {
            get => drawWithSplitGeometry;
            set
            {
                if (drawWithSplitGeometry != value)
                {
                    drawWithSplitGeometry = value;
                    this.RaisePropertyChanged();
                }
            }
        }

        /// <summary>
        /// The source list is written without an IsReadOnly check; an override list is written only
        /// when it is not read-only.
        /// </summary>
        public bool TryAddUserAnnotation(AnnotationBase annotation)
        {
            if (userAnnotations == null)
            {
                if (this.SpectrumSource == null)
                    return false;

                using (this.SpectrumSource.UserAnnotations.WriteLock)
                {
                    this.SpectrumSource.UserAnnotations.Add(annotation);
                }

                return true;
            }

            if (userAnnotations != null && userAnnotations.IsReadOnly == false)
            {
                using (userAnnotations.WriteLock)
                {
                    userAnnotations.Add(annotation);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// On the source path this returns true whatever Remove finds; on the override path it
        /// returns Remove's own result.
        /// </summary>
        public bool TryRemoveUserAnnotation(AnnotationBase annotation)
        {
            if (userAnnotations == null)
            {
                if (this.SpectrumSource == null)
                    return false;

                using (this.SpectrumSource.UserAnnotations.WriteLock)
                {
                    this.SpectrumSource.UserAnnotations.Remove(annotation);
                }

                return true;
            }

            if (userAnnotations != null && userAnnotations.IsReadOnly == false)
            {
                using (userAnnotations.WriteLock)
                {
                   return userAnnotations.Remove(annotation);
                }
            }

            return false;
        }

        /// <summary>
        /// Follows the same fallback and read-only rules as TryAddUserAnnotation.
        /// </summary>
        public bool TryClearUserAnnotations()
        {
            if (userAnnotations == null)
            {
                if (this.SpectrumSource == null)
                    return false;

                using (this.SpectrumSource.UserAnnotations.WriteLock)
                {
                    this.SpectrumSource.UserAnnotations.Clear();
                }

                return true;
            }

            if (userAnnotations != null && userAnnotations.IsReadOnly == false)
            {
                using (userAnnotations.WriteLock)
                {
                    userAnnotations.Clear();
                }

                return true;
            }

            return false;
        }

        public ILockingList<IPeakLabel> PeakLabels
        {
            get
            {
                // Without an override this reads through SpectrumData, so it returns null when
                // both are null.
                if (this.peakLabels == null && this.SpectrumData != null)
                {
                    return this.SpectrumData.PeakLabels;
                }

                return peakLabels;
            }
            set
            {
                if (this.peakLabels == value)
                    return;

                this.peakLabels = value;
                this.RaisePropertyChanged();
            }
        }
        
        public Style Style
        {
            get => style;
            set
            {
                if (style == value)
                    return;

                // Null clears the style; any other style must target exactly SpectrumVisual, or
                // ArgumentException is thrown and the old style stays.
                if (value != null && value.TargetType != typeof(SpectrumVisual))
                {
                    throw new ArgumentException("Style TargetType must be NORVOLOR.Mustang.Controls.Spectrum.SpectrumVisual");
                }
                
                style = value;
                this.RaisePropertyChanged();
            }
        }
    }
}

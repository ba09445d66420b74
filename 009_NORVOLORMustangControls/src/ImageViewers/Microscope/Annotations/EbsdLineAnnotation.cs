/*
 * Wraps one EBSD line dataset as a viewer annotation and prepares the colouring data its image
 * type needs. The constructor chooses by type: a phase map gets a colour table from the phase
 * list, band contrast a 256-step ramp, each inverse pole figure type one calculation per phase for
 * its axis, and stress/strain nothing. It then watches the data, and both throttled DataChanged
 * events and PropertyChanged events end in an "EbsdLine" notification so the display redraws. A
 * new phase list rebuilds the lookup data of the current type, and a change of IsFrozen ends the
 * data subscription.
 */
using NORVOLOR.Mustang.Data;
using NORVOLOR.Mustang.Data.Ebsd;
using NORVOLOR.Mustang.Data.Ebsd.PoleFigures;
using NORVOLOR.Mustang.Data.Image;
using NORVOLOR.Mustang.Data.Image.Annotations;
using NORVOLOR.Mustang.ReactiveExtensions;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls.ImageViewers.Microscope.Annotations
{
    public class EbsdLineAnnotation : VisibleAnnotationBase, IAcquisitionAreaDisplayState
    {
        #region Fields
        private AcquisitionAreaDisplayStates displayState;
        private string label;
        private string shortLabel;
        private Color backgroundColor = Colors.Transparent;
        private EbsdLineData ebsdLine;
        private EbsdLineImageType annotationType;
        /// <summary>
        /// Packed 32-bit ARGB colours indexed by pixel value; only the phase-map and band-contrast
        /// paths fill it, so it stays null for the other types.
        /// </summary>
        private int[] colorTable;
        /// <summary>
        /// One calculation per phase, in the order of ReadOnlyPhaseList; stays null unless the type
        /// is one of the three inverse pole figure types.
        /// </summary>
        private InversePoleFigureCalculations[] ipfCalculationList;
        /// <summary>
        /// Handle for the DataChanged subscription; disposing it detaches the event handler that
        /// FromEventPattern attached.
        /// </summary>
        private IDisposable dataChangedSubscription;
        #endregion

        #region Constructors

        /// <summary>
        /// For the phase-map and IPF types the data must be set and carry a phase list:
        /// SetPhasesColorTable throws without a list, and SynchronizeIpfCalculations reads the
        /// list's count.
        /// </summary>
        public EbsdLineAnnotation(EbsdLineData ebsdLine, EbsdLineImageType annotationType)
        {
            this.ebsdLine = ebsdLine;
            this.annotationType = annotationType;
            switch (this.annotationType)
            {
                case EbsdLineImageType.PhaseMap:
                    SetPhasesColorTable(this.ebsdLine);
                    break;

                case EbsdLineImageType.BandContrast:
                    SetLinearColourTable(false);
                    break;

                case EbsdLineImageType.InversePoleFigureX:
                    SynchronizeIpfCalculations(InversePoleFigureDirection.X);
                    break;

                case EbsdLineImageType.InversePoleFigureY:
                    SynchronizeIpfCalculations(InversePoleFigureDirection.Y);
                    break;

                case EbsdLineImageType.InversePoleFigureZ:
                    SynchronizeIpfCalculations(InversePoleFigureDirection.Z);
                    break;
                // Stress/strain needs no lookup data, so ColorTable and IpfCalculationList both
                // remain null.
                case EbsdLineImageType.StressStrain:
                break;
            }

            // Subscribing comes after the lookup data is built, so no handler runs before that
            // data exists.
            SubscribeToEbsdLineChanges();
            RaisePropertyChanged("EbsdLine");
            RaisePropertyChanged("AnnotationType");
        }
        /// <summary>
        /// DataChanged is observed only if the data is not frozen at this point. PropertyChanged is
        /// observed in every case because it carries the phase-list and freeze notices.
        /// </summary>
        private void SubscribeToEbsdLineChanges()
        {
            if (ebsdLine != null)
            {
                if (!ebsdLine.IsFrozen)
                {
                    // DataChanged events pass through ThrottleResponsive with a 500 ms window
                    // before they reach OnEbsdLineDataChanged.
                    dataChangedSubscription = Observable.FromEventPattern<ChangedPixelsEventArgs>(
                    eh => ebsdLine.DataChanged += eh,
                    eh => ebsdLine.DataChanged -= eh).ThrottleResponsive(TimeSpan.FromMilliseconds(500))
                    .Subscribe(e => OnEbsdLineDataChanged(e.Sender, e.EventArgs));
                }

                ebsdLine.PropertyChanged += OnEbsdLinePropertyChanged;
            }
        }

        /// <summary>
        /// Ends only the DataChanged subscription; the PropertyChanged handler stays attached, so
        /// phase-list changes are still handled after freezing. A second call does nothing because
        /// the handle has been cleared.
        /// </summary>
        private void UnsubscribeFromDataChangeEvent()
        {
            if (ebsdLine != null)
            {
                if (dataChangedSubscription != null)
                {
                    dataChangedSubscription.Dispose();
                    dataChangedSubscription = null;
                }
            }
        }

        /// <summary>
        /// The changed-pixel arguments are not used; the whole annotation is reported as changed
        /// through the EbsdLine property.
        /// </summary>
        private void OnEbsdLineDataChanged(object sender, ChangedPixelsEventArgs e)
        {
            RaisePropertyChanged("EbsdLine");
        }

        private void OnEbsdLinePropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A freeze notice only ends data updates; no lookup data is rebuilt for it.
            if (e.PropertyName == "IsFrozen")
            {
                UnsubscribeFromDataChangeEvent();
                return;
            }

            // A changed phase list changes the phase colours, so the table is rebuilt and the
            // viewer told to redraw. The IPF list is rebuilt for the new phases.
            if (e.PropertyName == "PhaseForAcquisitionList")
            {
                if (this.AnnotationType == EbsdLineImageType.PhaseMap)
                {
                    SetPhasesColorTable(ebsdLine);
                    RaisePropertyChanged("EbsdLine");
                }
                else if (AnnotationType == EbsdLineImageType.BandContrast)
                {
                    SetLinearColourTable(false);
                    RaisePropertyChanged("EbsdLine");
                }
                else if (AnnotationType == EbsdLineImageType.InversePoleFigureX
                    || AnnotationType == EbsdLineImageType.InversePoleFigureY
                    || AnnotationType == EbsdLineImageType.InversePoleFigureZ)
                {
                    // Maps the annotation type to its axis; for example, InversePoleFigureY gives
                    // InversePoleFigureDirection.Y. Z is the fallback because only the three IPF
                    // types reach this branch.
                    InversePoleFigureDirection ipfDirection =
                        AnnotationType == EbsdLineImageType.InversePoleFigureX ? InversePoleFigureDirection.X
                        : AnnotationType == EbsdLineImageType.InversePoleFigureY ? InversePoleFigureDirection.Y
                        : InversePoleFigureDirection.Z;
                    // Clearing the list forces a rebuild. SynchronizeIpfCalculations keeps any
                    // list whose length matches the phase count, so without this step swapped
                    // phases of the same number would keep their old calculations.
                    ipfCalculationList = null;
                    SynchronizeIpfCalculations(ipfDirection);
                    RaisePropertyChanged("EbsdLine");
                }
            }
        }

        #endregion


        #region Concrete properties


        /// <summary>
        /// Like the other notifying setters here, it returns early on an equal value, so assigning
        /// the same value raises no PropertyChanged.
        /// </summary>
        public AcquisitionAreaDisplayStates DisplayState
        {
            get
            {
                return displayState;
            }

            set
            {
                if (this.displayState == value)
                {
                    return;
                }

                this.displayState = value;
                RaisePropertyChanged("DisplayState");
            }
        }

        public string Label
        {
            get
            {
                return label;
            }

            set
            {
                if (this.label == value)
                {
                    return;
                }

                this.label = value;
                RaisePropertyChanged("Label");
            }
        }

        public string ShortLabel
        {
            get
            {
                return shortLabel;
            }

            set
            {
                if (this.shortLabel == value)
                {
                    return;
                }

                this.shortLabel = value;
                RaisePropertyChanged("ShortLabel");
            }
        }

        public Color BackgroundColor
        {
            get
            {
                return backgroundColor;
            }

            set
            {
                if (this.backgroundColor == value)
                {
                    return;
                }

                this.backgroundColor = value;
                RaisePropertyChanged("BackgroundColor");
            }
        }

        public EbsdLineData EbsdLine
        {
            get { return ebsdLine; }
        }

        public EbsdLineImageType AnnotationType
        {
            get { return annotationType; }
        }

        /// <summary>
        /// Returns the internal array as a read-only list; it is null for every type except the
        /// three IPF types.
        /// </summary>
        public IReadOnlyList<InversePoleFigureCalculations> IpfCalculationList
        {
            get
            {
                return this.ipfCalculationList;
            }
        }
        #endregion


        private void SynchronizeIpfCalculations(InversePoleFigureDirection ipfDirection)
        {
            // Keeps the current list when it already has one entry per phase; only the count is
            // compared, not the phases the entries hold.
            if (ipfCalculationList != null 
                && ipfCalculationList.Length == ebsdLine.PhaseForAcquisitionList.Count)
            { 
                return;
            }

            ipfCalculationList = new InversePoleFigureCalculations[ebsdLine.PhaseForAcquisitionList.Count];

            for (int i = 0; i < ipfCalculationList.Length; ++i)
            {
                // Each entry gets the requested axis, the phase at the same index, and the fixed
                // arguments 0, 0 and true.
                ipfCalculationList[i] = new InversePoleFigureCalculations(
                    ipfDirection, 0, 0, ebsdLine.PhaseForAcquisitionList.ReadOnlyPhaseList[i].Phase, true);
            }
        }

        /// <summary>
        /// A null dataset leaves the current table as it is. A dataset without a phase list throws
        /// InvalidProgramException.
        /// </summary>
        public void SetPhasesColorTable(EbsdDataBase ebsdData)
        {
            if (ebsdData == null)
            {
                return;
            }

            if (ebsdData.PhaseForAcquisitionList == null)
            {
                throw new InvalidProgramException("Data must have a Phase List!");
            }

            colorTable = ebsdData.PhaseForAcquisitionList.CreateColorLookupTable();
        }

        /// <summary>
        /// Builds a 256-entry ramp between two endpoint colours. With invertColors false, index 0
        /// is black and index 255 is white; true reverses the order. Both calls in this class pass
        /// false.
        /// </summary>
        private void SetLinearColourTable(bool invertColors)
        {
            Color color1, color2;

            lock (SyncLock)
            {
                if (invertColors)
                {
                    // invert black/white
                    color1 = Colors.Black;
                    color2 = Colors.White;
                }
                else
                {
                    // standard black/white
                    color1 = Colors.White;
                    color2 = Colors.Black;
                }
            }

            // The local array shadows the field, and the field is assigned only after all 256
            // entries are filled, so it only ever refers to a complete table.
            int[] colorTable = new int[256];

            // rangeA to rangeD hold the red, green, blue and alpha differences of color1 minus
            // color2, in that order; for the white/black case they are 255, 255, 255 and 0.
            int rangeA = color1.R - color2.R;
            int rangeB = color1.G - color2.G;
            int rangeC = color1.B - color2.B;
            int rangeD = color1.A - color2.A;

            // These bounds clamp each channel to the span between the two endpoint values.
            int minA = Math.Min(color1.A, color2.A);
            int maxA = Math.Max(color1.A, color2.A);
            int minR = Math.Min(color1.R, color2.R);
            int maxR = Math.Max(color1.R, color2.R);
            int minG = Math.Min(color1.G, color2.G);
            int maxG = Math.Max(color1.G, color2.G);
            int minB = Math.Min(color1.B, color2.B);
            int maxB = Math.Max(color1.B, color2.B);

            for (int i = 0; i < 256; ++i)
            {
                // Each channel is color2 plus the scaled difference, truncated toward zero.
                // Example for white/black at i = 128: red is (int)(255 * 128 / 255.0) + 0 = 128
                // and alpha is 0 + 255 = 255, so the entry is 0xFF808080. Index 0 gives black and
                // index 255 gives white.
                int a = (int)(rangeD * i / 255.0) + color2.A;
                a = a < minA ? minA : a;
                a = a > maxA ? maxA : a;

                int r = (int)(rangeA * i / 255.0) + color2.R;
                r = r < minR ? minR : r;
                r = r > maxR ? maxR : r;

                int b = (int)(rangeC * i / 255.0) + color2.B;
                b = b < minB ? minB : b;
                b = b > maxB ? maxB : b;

                int g = (int)(rangeB * i / 255.0) + color2.G;
                g = g < minG ? minG : g;
                g = g > maxG ? maxG : g;

                // Packs the channels as ARGB with alpha in the top byte; an alpha of 255 makes the
                // int negative, which is correct for this bit layout.
                colorTable[i] = (a << 24) | (r << 16) | (g << 8) | b;
            }
            this.colorTable = colorTable;
        }

        public IReadOnlyList<int> ColorTable
        {
            get
            { 
                return colorTable;
            }
        }
    }
}

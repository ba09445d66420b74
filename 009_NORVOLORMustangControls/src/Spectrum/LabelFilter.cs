/*
 * Publishes a filtered copy of the peak labels in Source as this container's Collection, dropping
 * labels that would crowd a stronger label of the same element. Changing Source or
 * MinimumDistance, or any CollectionChanged raised by the current Source, runs FilterLabels again.
 * FilterLabels groups the labels by atomic number and sorts each group by ascending peak area. It
 * keeps a label only if no label later in its group, meaning one of equal or larger area, lies
 * closer in energy than MinimumDistance.
 */
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Data;
using NORVOLOR.Mustang.Data.Ed.Spectrum;

namespace NORVOLOR.Mustang.Controls.Spectrum
{
    public class LabelFilter : CollectionContainer
    {
        /// <summary>
        /// The unfiltered labels. Each item is cast to IPeakLabel. If the collection also
        /// implements INotifyCollectionChanged, its edits trigger refiltering.
        /// </summary>
        public static readonly DependencyProperty SourceProperty =
            DependencyProperty.Register("Source", typeof(IEnumerable), typeof(LabelFilter),
                new FrameworkPropertyMetadata(null,
                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                              OnSourceChanged));



        /// <summary>
        /// Energy gap, in the units of IPeakLabel.Energy, below which the smaller-area label of a
        /// pair is dropped. The default is 0.100.
        /// </summary>
        public static readonly DependencyProperty MinimumDistanceProperty =
            DependencyProperty.Register("MinimumDistance", typeof(double), typeof(LabelFilter),
                new FrameworkPropertyMetadata(0.100,
                                              FrameworkPropertyMetadataOptions.AffectsMeasure | FrameworkPropertyMetadataOptions.AffectsArrange,
                                              OnPropertiesChanged));



        public IEnumerable Source
        {
            get { return (IEnumerable) GetValue(SourceProperty); }
            set { SetValue(SourceProperty, value); }
        }

        public double MinimumDistance
        {
            get { return (double) GetValue(MinimumDistanceProperty); }
            set { SetValue(MinimumDistanceProperty, value); }
        }

        private static void OnPropertiesChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            LabelFilter labelFilter = sender as LabelFilter;
            if (labelFilter == null)
            {
                return;
            }

            labelFilter.FilterLabels();
        }

        /// <summary>
        /// Moves the CollectionChanged subscription from the old source to the new one, so only the
        /// current Source drives refiltering, and then filters at once.
        /// </summary>
        private static void OnSourceChanged(object sender, DependencyPropertyChangedEventArgs args)
        {
            LabelFilter labelFilter = sender as LabelFilter;
            if (labelFilter == null)
            {
                return;
            }

            INotifyCollectionChanged oldCollection = args.OldValue as INotifyCollectionChanged;
            if (oldCollection != null)
            {
                oldCollection.CollectionChanged -= labelFilter.OnSourceCollectionChanged;
            }

            INotifyCollectionChanged newCollection = args.NewValue as INotifyCollectionChanged;
            if (newCollection != null)
            {
                newCollection.CollectionChanged += labelFilter.OnSourceCollectionChanged;
            }

            labelFilter?.FilterLabels();
        }

        private void OnSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            FilterLabels();
        }

        /// <summary>
        /// Builds a new list on every run. When Source is null, it returns before assigning, so
        /// Collection keeps whatever list it last held.
        /// </summary>
        private void FilterLabels()
        {
            if (Source == null)
            {
                return;
            }

            List<IPeakLabel> includedLabels = new List<IPeakLabel>();
            Dictionary<int, List<IPeakLabel>> labelsByAtom = new Dictionary<int, List<IPeakLabel>>();

            // group the labels by atom
            foreach (object item in Source)
            {
                IPeakLabel label = item as IPeakLabel;
                if (!labelsByAtom.ContainsKey(label.AtomicNumber))
                {
                    labelsByAtom.Add(label.AtomicNumber, new List<IPeakLabel>());
                }
                labelsByAtom[label.AtomicNumber].Add(label);
            }

            // for each atom's set of labels, sort them by peak area
            foreach (KeyValuePair<int, List<IPeakLabel>> entry in labelsByAtom)
            {
                List<IPeakLabel> labels = entry.Value;
                // After this ascending sort, every entry after index i has a peak area equal to or
                // greater than entry i, which is what Included relies on.
                labels.Sort(CompareLabels);

                for (int i = 0; i < labels.Count; i++)
                {
                    if (Included(labels, i))
                    {
                        includedLabels.Add(labels[i]);
                    }
                }
            }


            // Assigning Collection replaces the container's contents with the freshly built list,
            // so consumers of the container see the filtered set.
            Collection = includedLabels;
        }

        /// <summary>
        /// Compares entry i only with the later, stronger entries in the sorted group, so the last
        /// entry of each group is always kept. For example, with MinimumDistance 0.1, a group of
        /// (1.00 keV, area 5) and (1.05 keV, area 10) keeps only the second label, because the gap
        /// is 0.05 &lt; 0.1.
        /// </summary>
        private bool Included(List<IPeakLabel> list, int i)
        {
            for (int j = i + 1; j < list.Count; j++)
            {
                if (System.Math.Abs(list[i].Energy - list[j].Energy) < MinimumDistance)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Orders labels by ascending PeakArea. Equal areas return 0, and List.Sort does not
        /// guarantee the order of such ties.
        /// </summary>
        private static int CompareLabels(IPeakLabel labelA, IPeakLabel labelB)
        {
            if (labelA.PeakArea < labelB.PeakArea)
            {
                return -1;
            }
            else if (labelA.PeakArea > labelB.PeakArea)
            {
                return 1;
            }
            return 0;
        }
    }
}

/*
 * Attaches to a VerticalRangeSelectionGraph and, whenever its inner Graph is a DataGraph, creates
 * a VerticalPointSelectionBehaviour on that DataGraph. Points, MinimumValue and MaximumValue are
 * set on this behaviour and reach the inner one through bindings made when it is created. Because
 * the inner graph may only exist after the template is applied, attachment is retried on every
 * TemplateApplied event. Each retry first detaches any earlier inner behaviour, so at most one is
 * attached.
 */
using NORVOLOR.Mustang.Data;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Data;
using Microsoft.Xaml.Behaviors;

namespace NORVOLOR.Mustang.Controls
{
    public class VerticalPointSelectionAttachmentBehaviour : Behavior<VerticalRangeSelectionGraph>
    {
        public static readonly DependencyProperty PointsProperty = DependencyProperty.Register("Points",
            typeof(IEnumerable<ISelectablePoint>), typeof(VerticalPointSelectionAttachmentBehaviour), new PropertyMetadata(null));

        public static readonly DependencyProperty MinimumValueProperty = DependencyProperty.Register("MinimumValue",
            typeof(double), typeof(VerticalPointSelectionAttachmentBehaviour), new PropertyMetadata(0.0));

        public static readonly DependencyProperty MaximumValueProperty = DependencyProperty.Register("MaximumValue",
            typeof(double), typeof(VerticalPointSelectionAttachmentBehaviour), new PropertyMetadata(0.0));

        public IEnumerable<ISelectablePoint> Points
        {
            get { return (IEnumerable<ISelectablePoint>)GetValue(PointsProperty); }
            set { SetValue(PointsProperty, value); }
        }

        public double MinimumValue
        {
            get { return (double)GetValue(MinimumValueProperty); }
            set { SetValue(MinimumValueProperty, value); }
        }

        public double MaximumValue
        {
            get { return (double)GetValue(MaximumValueProperty); }
            set { SetValue(MaximumValueProperty, value); }
        }


        /// <summary>
        /// The inner behaviour currently attached to the DataGraph, or null when none is.
        /// </summary>
        private VerticalPointSelectionBehaviour verticalPointSelectionBehaviour;
        protected override void OnAttached()
        {
            var graph = AssociatedObject;

            if (graph != null)
            {
                // Subscribes before the first attempt so that a template applied later still
                // triggers attachment; if Graph is not yet a DataGraph, the first attempt does
                // nothing.
                graph.TemplateApplied += OnGraphTemplateApplied;
                AttachPointSelectionBehaviour();
            }
        }

        protected override void OnDetaching()
        {
            var graph = AssociatedObject;
            if (graph != null)
            {
                graph.TemplateApplied -= OnGraphTemplateApplied;
                DetatchPointSelectionBehaviour();
            }
        }

        private void AttachPointSelectionBehaviour()
        {
            // Detaching first means repeated template applications replace the inner behaviour
            // instead of stacking them; if the new Graph is not a DataGraph, no inner behaviour is
            // left.
            DetatchPointSelectionBehaviour();

            var graph = AssociatedObject;
            if (graph != null)
            {
                var dataGraph = graph.Graph as DataGraph;
                if (dataGraph != null)
                {
                    InstantiatePointSelectionBehaviour();
                    verticalPointSelectionBehaviour.Attach(dataGraph);
                }
            }
        }

        private void DetatchPointSelectionBehaviour()
        {
            if (verticalPointSelectionBehaviour != null)
            {
                verticalPointSelectionBehaviour.Detach();
                // Clearing the field means a second call does not detach the same instance again.
                verticalPointSelectionBehaviour = null;
            }
        }

        private void InstantiatePointSelectionBehaviour()
        {
            verticalPointSelectionBehaviour = new VerticalPointSelectionBehaviour();
            // Each binding uses this behaviour as its source, so values set on it later reach the
            // new inner behaviour without reattaching.
            Binding minimumValueBinding = new Binding { Source = this, Path = new PropertyPath(MinimumValueProperty) };
            Binding maximumValueBinding = new Binding { Source = this, Path = new PropertyPath(MaximumValueProperty) };
            Binding pointsBinding = new Binding { Source = this, Path = new PropertyPath(PointsProperty) };

            BindingOperations.SetBinding(verticalPointSelectionBehaviour, VerticalPointSelectionBehaviour.MinimumValueProperty, minimumValueBinding);
            BindingOperations.SetBinding(verticalPointSelectionBehaviour, VerticalPointSelectionBehaviour.MaximumValueProperty, maximumValueBinding);
            BindingOperations.SetBinding(verticalPointSelectionBehaviour, VerticalPointSelectionBehaviour.PointsProperty, pointsBinding);
        }

        private void OnGraphTemplateApplied(object sender, EventArgs e)
        {
            AttachPointSelectionBehaviour();
        }
    }
}

/*
 * Holds one checkable entry of a tree, with a label, an attached object and optional children, and
 * keeps parent and child Selected flags consistent in both directions. Setting Selected pushes the
 * value down to every child. A child's change notification makes its parent recompute its own flag
 * from its children and then notify in turn, so changes travel up the tree without being pushed
 * back down.
 */
using System.Collections.Generic;
using System.ComponentModel;
using NORVOLOR.Mustang.Common;

namespace NORVOLOR.Mustang.Controls
{
    /// <summary>
    /// Provides an item for use with the <see cref="MultiSelectComboBox"/> control.
    /// </summary>
    public class MultiSelectComboBoxItem : NotificationBase
    {
        private bool selected;

        /// <summary>
        /// Set while this item pushes its value to its children, so their notifications do not make
        /// it recompute partway through.
        /// </summary>
        private bool ignoreChildren;

        private List<MultiSelectComboBoxItem> children;

        public MultiSelectComboBoxItem(object item, string label)
            : this(item, label, false)
        {
        }

        public MultiSelectComboBoxItem(object item, string label, bool selected)
            : this(item, label, selected, true)
        {
        }

        public MultiSelectComboBoxItem(object item, string label, bool selected, bool isEnabled)
            : this(item, label, selected, null, isEnabled)
        {
        }

        public MultiSelectComboBoxItem(object item, string label, IEnumerable<MultiSelectComboBoxItem> children)
            : this(item, label, false, children, true)
        {
        }

        public MultiSelectComboBoxItem(object item, string label, bool selected, IEnumerable<MultiSelectComboBoxItem> children)
            : this(item, label, selected, children, true)
        {
        }

        public MultiSelectComboBoxItem(object item, string label, bool selected, IEnumerable<MultiSelectComboBoxItem> children, bool isEnabled)
        {
            this.Item = item;
            this.Label = label;
            this.selected = selected;
            this.IsEnabled = isEnabled;

            if (children != null)
            {
                // The children are copied into a private list and each one is watched for Selected
                // changes. After that, the parent's flag is derived from them and overrides the
                // selected argument: it is true only if every child is selected. An empty list
                // keeps the argument.
                this.children = new List<MultiSelectComboBoxItem>(children);

                foreach (var childItem in this.children)
                {
                    childItem.PropertyChanged += this.OnChildPropertyChanged;
                }

                this.UpdateSelected();
            }
        }

        public object Item { get; private set; }

        public string Label { get; private set; }

        public IEnumerable<MultiSelectComboBoxItem> Children => this.children;

        public bool Selected
        {
            get => this.selected;
            set
            {
                if (this.SetSelected(value))
                {
                    this.UpdateChildren();
                }
            }
        }

        /// <summary>
        /// IsEnabled raises no change notification.
        /// </summary>
        public bool IsEnabled { get; set; }

        private void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Selected" && !this.ignoreChildren)
            {
                this.UpdateSelected();
            }
        }

        private bool SetSelected(bool value)
        {
            if (this.selected != value)
            {
                this.selected = value;

                this.RaisePropertyChanged(nameof(this.Selected));

                return true;
            }

            return false;
        }

        private void UpdateSelected()
        {
            if (this.children.Count == 0)
            {
                return;
            }

            // Both branches of the loop give the same answer: the flag becomes true only when
            // every child is selected, and one unselected child makes it false.
            var selected = true;

            foreach (var childItem in this.children)
            {
                if (this.Selected)
                {
                    if (childItem.Selected)
                    {
                        continue;
                    }

                    selected = false;
                    break;
                }

                selected &= childItem.Selected;
            }

            // SetSelected is used instead of the Selected setter, so the derived value is not
            // pushed back down to the children; its notification still reaches this item's own
            // parent.
            this.SetSelected(selected);
        }

        private void UpdateChildren()
        {
            // Without this flag, setting a parent to true would let the first child's notification
            // recompute the parent while later children are still false, which would turn the
            // parent back off.
            this.ignoreChildren = true;

            if (this.children != null)
            {
                foreach (var childItem in this.children)
                {
                    childItem.Selected = this.Selected;
                }
            }

            this.ignoreChildren = false;
        }
    }
}

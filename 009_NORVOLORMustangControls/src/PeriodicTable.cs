/*
 * A ListBox subclass that turns two static routed commands, AddItem and ShowProperties, into
 * bubbling routed events that a parent element can handle. It also holds a VariantSize dependency
 * property whose CLR setter raises a bubbling VariantSizeChanged event. Items are shown in
 * SelectableListBoxItem containers. The constructor wires the command bindings, plus two handlers
 * that run on Loaded and on each IsEnabled change and clear the background of the first Border
 * among the control's direct visual children while the control is disabled.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace NORVOLOR.Mustang.Controls
{
    public class PeriodicTable : ListBox
    {
        #region Constructors

        /// <summary>
        /// The command bindings sit on the control itself, so AddItem or ShowProperties reach these
        /// handlers only when routed through this table or an element inside it. Each handler then
        /// raises the matching request event from this control.
        /// </summary>
        public PeriodicTable()
        {
            this.CommandBindings.Add( new CommandBinding( PeriodicTable.AddItem, AddItem_Execute ) );
            this.CommandBindings.Add( new CommandBinding( PeriodicTable.ShowProperties, ShowProperties_Execute ) );
            this.IsEnabledChanged += new DependencyPropertyChangedEventHandler( OnPeriodicTable_IsEnabledChanged );
            this.Loaded += new RoutedEventHandler( OnPeriodicTable_Loaded );
        }

        /// <summary>
        /// Loaded runs after the visual tree exists, so a table that starts out disabled also gets
        /// its border cleared here, since IsEnabledChanged is not raised for it.
        /// </summary>
        void OnPeriodicTable_Loaded( object sender, RoutedEventArgs e )
        {
            //Clearing the border background while the periodic table is disabled
            SetChildBorderToTransparent(); 
        }

        void OnPeriodicTable_IsEnabledChanged( object sender, DependencyPropertyChangedEventArgs e )
        {
            SetChildBorderToTransparent(); 
        }
        
        /// <summary>
        /// Clearing the border background while the periodic table is disabled
        /// </summary>
        private void SetChildBorderToTransparent()
        {
            // Acts only while disabled; when IsEnabled turns true this method does nothing and
            // nothing is put back.
            if( !this.IsEnabled )
            {
                int count = VisualTreeHelper.GetChildrenCount( this );
                for( int pos = 0; pos < count; pos++ )
                {
                    var child = VisualTreeHelper.GetChild( this,pos);
                    // The type test is exact, so a class derived from Border does not match. Only
                    // direct children are searched, and the loop stops at the first match.
                    if( child.GetType() == typeof( Border ) )
                    {
                        child.SetValue( BackgroundProperty,null);
                        break;
                    }

                }
            }
        }
        #endregion

        #region Overrides

        /// <summary>
        /// Items that are already SelectableListBoxItem instances serve as their own containers;
        /// any other item gets a new one from GetContainerForItemOverride.
        /// </summary>
        protected override bool IsItemItsOwnContainerOverride(object item)
        {
            return item is SelectableListBoxItem;
        }

        protected override DependencyObject GetContainerForItemOverride()
        {
            return new SelectableListBoxItem();
        }

        #endregion

        #region DependencyProperty

        public static readonly RoutedEvent VariantSizeChangedEvent = EventManager.RegisterRoutedEvent("VariantSizeChanged", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PeriodicTable));
        public static readonly RoutedEvent AddItemRequestedEvent = EventManager.RegisterRoutedEvent("AddItemRequested", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PeriodicTable));
        public static readonly RoutedEvent ShowPropertiesRequestedEvent = EventManager.RegisterRoutedEvent("ShowPropertiesRequested", RoutingStrategy.Bubble, typeof(RoutedEventHandler), typeof(PeriodicTable));

        /// <summary>
        /// Defaults to VariantSize.Small. Calling SetValue directly, as bindings and styles do,
        /// does not raise VariantSizeChanged; only the CLR setter below raises it.
        /// </summary>
        public static readonly DependencyProperty VariantSizeProperty = DependencyProperty.Register("VariantSize", typeof(VariantSize), typeof(PeriodicTable), new UIPropertyMetadata(VariantSize.Small));

        #endregion

        #region Properties

        private static RoutedCommand showProperties;

        public static RoutedCommand ShowProperties
        {
            get
            {
                // Created on first read and then shared by every PeriodicTable, so every reference
                // to the command gets the same instance.
                if( showProperties == null )
                {
                    showProperties = new RoutedCommand( "ShowProperties", typeof( PeriodicTable ) );
                }
                return showProperties;
            }
        }

        private static RoutedCommand addItem;

        public static RoutedCommand AddItem
        {
            get
            {
                if( addItem == null )
                {
                    addItem = new RoutedCommand( "AddItem", typeof( PeriodicTable ) );
                }
                return addItem;
            }
        }
        #endregion
        #region Event Handling

        private void AddItem_Execute( object sender, ExecutedRoutedEventArgs e )
        {
            RaiseAddItemRequestedEvent();
        }

        private void ShowProperties_Execute( object sender, ExecutedRoutedEventArgs e )
        {
            RaiseShowPropertiesRequestedEvent();
        }
        #endregion
        #region Event Creation

        public event RoutedEventHandler ShowPropertiesRequested
        {
            add { AddHandler( ShowPropertiesRequestedEvent, value ); }
            remove { RemoveHandler( ShowPropertiesRequestedEvent, value ); }
        }
        void RaiseShowPropertiesRequestedEvent()
        {
            RoutedEventArgs newArgs = new RoutedEventArgs( PeriodicTable.ShowPropertiesRequestedEvent );
            this.RaiseEvent( newArgs );
        }
        public event RoutedEventHandler AddItemRequested
        {
            add { AddHandler( AddItemRequestedEvent, value ); }
            remove { RemoveHandler( AddItemRequestedEvent, value ); }
        }
        void RaiseAddItemRequestedEvent()
        {
            RoutedEventArgs newArgs = new RoutedEventArgs( PeriodicTable.AddItemRequestedEvent );
            this.RaiseEvent( newArgs );
        }
        #endregion


        #region Accessors
        public event RoutedEventHandler VariantSizeChanged
        {
            add { AddHandler( VariantSizeChangedEvent, value ); }
            remove { RemoveHandler( VariantSizeChangedEvent, value ); }
        }
        void RaiseVariantSizeChangedEvent()
        {
            RoutedEventArgs newArgs = new RoutedEventArgs( PeriodicTable.VariantSizeChangedEvent );
            this.RaiseEvent( newArgs );
        }
        public VariantSize VariantSize
        {
            get 
            {
                object value = GetValue(PeriodicTable.VariantSizeProperty);
                if (value != null)
                {
                    // Converts through the stored value's string form, so that value must print as
                    // a VariantSize member name. A null stored value falls back to Small.
                    return (VariantSize)Enum.Parse(typeof (VariantSize), value.ToString());
                }
                return VariantSize.Small;
            }
            set 
            {
                // isSameValue is set to true when the new value differs from the current one. The
                // event is raised only in that case, and only after SetValue has stored the new
                // value.
                bool isSameValue=false;
                if (this.VariantSize != value)
                {
                    isSameValue = true;
                }
                SetValue(PeriodicTable.VariantSizeProperty, value);
                if (isSameValue)
                {
                    RaiseVariantSizeChangedEvent();
                }
            }
        }

        #endregion
    }

}

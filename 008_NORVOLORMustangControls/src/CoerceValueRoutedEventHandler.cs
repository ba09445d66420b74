/*
 * Handler signatures for coerce-value routed events, in untyped and generic forms.
 */
namespace NORVOLOR.Mustang.Controls
{
  public delegate void CoerceValueRoutedEventHandler(object sender, CoerceValueRoutedEventArgs e);

  public delegate void CoerceValueRoutedEventHandler<T>(object sender, CoerceValueRoutedEventArgs<T> e);
}

namespace Welvidor.WPFAPI.Utils;

using System.Windows;
using System.Windows.Controls;

public partial class SelectorUtils : DependencyObject
{
}

/*
 * Code-behind for the busy spinner control, whose constructor only loads the XAML markup with
 * three rotating ellipses.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows.Controls;

namespace PrinoTia.View.Controls
{
   /// <summary>
   /// Interaction logic for IsBusyIndicator.xaml
   /// </summary>
   [ExcludeFromCodeCoverage]
   public partial class IsBusyIndicator
   {
      ///<summary>The constructor.</summary>
      public IsBusyIndicator()
      {
        InitializeComponent();                
      }
   }
}

using System.Windows;

namespace PrinoTia
{
	/// <summary>
	/// Interaktionslogik für "App.xaml"
	/// </summary>
	public partial class App : Application
	{
		
	}
}

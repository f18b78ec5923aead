using System.Windows.Controls;

namespace TreeBuilder.Help {
	/// <summary>
	/// Логика взаимодействия для OptionsPage.xaml
	/// </summary>
	public partial class OptionsPage : Page {
		/// <summary>
		/// InitializeComponent loads OptionsPage.xaml, which holds the page's text.
		/// </summary>
		public OptionsPage() {
			InitializeComponent();
		}
	}
}

using System.Windows.Controls;

namespace TreeBuilder.Help {
	/// <summary>
	/// Логика взаимодействия для OptionsPage.xaml
	/// </summary>
	public partial class OptionsPage : Page {
		/// <summary>
		/// InitializeComponent loads OptionsPage.xaml, which declares no child elements.
		/// </summary>
		public OptionsPage() {
			InitializeComponent();
		}
	}
}

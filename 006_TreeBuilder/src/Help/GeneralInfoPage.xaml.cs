using System.Windows.Controls;

namespace TreeBuilder.Help {
	/// <summary>
	/// Логика взаимодействия для GeneralInfoPage.xaml
	/// </summary>
	public partial class GeneralInfoPage : Page {
		/// <summary>
		/// InitializeComponent loads GeneralInfoPage.xaml, which holds the page's text.
		/// </summary>
		public GeneralInfoPage() {
			InitializeComponent();
		}
	}
}

using System.Windows.Controls;

namespace TreeBuilder.Help {
	/// <summary>
	/// Логика взаимодействия для GeneralInfoPage.xaml
	/// </summary>
	public partial class GeneralInfoPage : Page {
		/// <summary>
		/// InitializeComponent loads GeneralInfoPage.xaml, which declares no child elements.
		/// </summary>
		public GeneralInfoPage() {
			InitializeComponent();
		}
	}
}

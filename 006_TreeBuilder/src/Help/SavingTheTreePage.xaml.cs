using System.Windows.Controls;

namespace TreeBuilder.Help {
	/// <summary>
	/// Логика взаимодействия для SavingTheTreePage.xaml
	/// </summary>
	public partial class SavingTheTreePage : Page {
		/// <summary>
		/// InitializeComponent loads SavingTheTreePage.xaml, which holds the page's text.
		/// </summary>
		public SavingTheTreePage() {
			InitializeComponent();
		}
	}
}

/*
 * Scanner landing page: sets its title and toolbar when built, darkens the navigation bar and
 * sends a trace event whenever shown, and its handlers push the eco-label list, usage guide or
 * scanner page.
 */
using EcoLabelIntern.Resx;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace EcoLabelIntern.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class EACPage : ContentPage
	{

		public EACPage()
		{
			InitializeComponent();
			Title = AppResources.Scanner;
			this.SetToolBars();
		}


		/// <summary>
		/// This runs again on returning from a pushed page, so the bar colour is reapplied each
		/// time.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
			(Application.Current.MainPage as NavigationPage).BarBackgroundColor = Color.DarkGray;
			this.SendOpeningTraceEvent("");
		}


		async void AllEcolabels_Clicked(object sender, System.EventArgs e)
		{
			await Navigation.PushAsync(new EcoLabelsPage());
		}


		async void HowToUse_Clicked(object sender, System.EventArgs e)
		{
			await Navigation.PushAsync(new HowToUsePage());
		}

		async void RunScaner_Activated(object sender, System.EventArgs e)
		{
			await Navigation.PushAsync(new MainPage(true));
		}
	}
}

using System.ComponentModel;
using System.Runtime.CompilerServices;
using EcoLabelIntern.Services;
using Xamarin.Forms;

namespace EcoLabelIntern.ViewModels
{
  /// <summary>
  /// Base of every view model: a bindable Title and busy flag, and the app's shared data store.
  /// </summary>
  public class BaseViewModel : INotifyPropertyChanged
  {
    public IDataStore DataStore => DependencyService.Get<IDataStore>();

    string title = string.Empty;
    public string Title
    {
      get { return title; }
      set { title = value; OnPropertyChanged(); }
    }

    bool isBusy;
    public bool IsBusy
    {
      get { return isBusy; }
      set { isBusy = value; OnPropertyChanged(); }
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
    {
      PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
  }
}

// Stand-in for Prism's navigation contracts (Prism.Regions).
using System;

namespace Prism.Regions
{
    /// <summary>
    /// Unlike Prism's, has only Uri: no Parameters or NavigationService.
    /// </summary>
    public class NavigationContext
    {
        public NavigationContext(Uri uri)
        {
            Uri = uri;
        }

        public Uri Uri { get; }
    }

    public interface INavigationAware
    {
        void OnNavigatedTo(NavigationContext navigationContext);

        void OnNavigatedFrom(NavigationContext navigationContext);
    }

    public interface IConfirmNavigationRequest : INavigationAware
    {
        void ConfirmNavigationRequest(NavigationContext navigationContext, Action<bool> continuationCallback);
    }
}

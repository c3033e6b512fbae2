/*
 * Adds and removes busy-indicator overlays in three places: the DockRight grid inside the main
 * window's ApplicationDockPanel, the indicatorGrid of the open URLSchemeWindow, and the
 * CertificatesPageGrid of the certificates page. Each show method creates a new control, keeps it
 * in a field and adds it to its grid, and the matching hide removes whatever that field holds. The
 * main-window pair and the URL-scheme pair share _indicator, so each show must be followed by its
 * own hide before the other pair's show; otherwise the earlier control stays in its grid. Every
 * method touches WPF elements, so it has to run on the UI thread.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using keymanagerV2win_ver2.Views;

namespace keymanagerV2win_ver2.Modules
{
    public class IndicatorModule
    {
        /// <summary>
        /// Set by showIndicator and by showIndicatorURLSchemeWindow; each hide removes the control
        /// held here at the time of the call.
        /// </summary>
        private Indicator              _indicator;
        private CertificatesPageIndicator _certificatesPageIndicator;
        
        public void showIndicator() {
            // The cast assumes the element named DockRight is a Grid; any other element type makes
            // it throw InvalidCastException.
            Grid              mainGrid = (Grid)UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel").FindName( "DockRight");
            
            _indicator = new Indicator();
            mainGrid.Children.Add(_indicator);
        }
        
        public void hideIndicator() {
            Grid ApplicationDockPanelGrid = (Grid)UIHelper.FindChild<ApplicationPageDockPanel>(Application.Current.MainWindow, "ApplicationDockPanel").FindName( "DockRight");
            ApplicationDockPanelGrid.Children.Remove(_indicator);
        }
        
        public void showIndicatorURLSchemeWindow() {
            // FirstOrDefault yields null when no URLSchemeWindow is open, and FindName on null
            // then throws NullReferenceException, so this window has to be open first.
            Grid indicatorGrid = (Grid)Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).FindName( "indicatorGrid");
            
            _indicator = new Indicator();
            indicatorGrid.Children.Add(_indicator);
        }
        public void hideIndicatorURLSchemeWindow() {
            Grid indicatorGrid = (Grid)Application.Current.Windows.OfType<Window>().FirstOrDefault(w => w is URLSchemeWindow).FindName( "indicatorGrid");
            indicatorGrid.Children.Remove(_indicator);
        }
        
        public void showCertificatesPageIndicator() {
            Grid certificatesPageGrid = (Grid)UIHelper.FindChild<CertificatesPage>(Application.Current.MainWindow, "CertificatesPageUserControl").FindName( "CertificatesPageGrid");
            
            _certificatesPageIndicator = new CertificatesPageIndicator();
            // Stretch in both directions makes the overlay cover the whole cell of the page grid
            // it is added to.
            _certificatesPageIndicator.HorizontalAlignment = HorizontalAlignment.Stretch;
            _certificatesPageIndicator.VerticalAlignment = VerticalAlignment.Stretch;
            certificatesPageGrid.Children.Add(_certificatesPageIndicator);
        }
        public void hideCertificatesPageIndicator() {
            Grid certificatesPageGrid = (Grid)UIHelper.FindChild<CertificatesPage>(Application.Current.MainWindow, "CertificatesPageUserControl").FindName( "CertificatesPageGrid");
            certificatesPageGrid.Children.Remove(_certificatesPageIndicator);
        }
    }
}

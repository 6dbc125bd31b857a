/*
 * Shows the About panel. When it loads, it chooses the image from the current UI language: Chinese
 * gets one bundled asset and every other language gets the English website image. Both images are
 * loaded from the application's own resources through pack URIs.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System;
using Wit.SDK.Modular.Language;
using Wit.IxtaNex.Core.Context;
using Wit.SDK.Modular.Language.Entity;
using Wit.SDK.Modular.Language.Emuns;

namespace Wit.IxtaNex.Modular.MainWindow.Controls
{
    /// <summary>
    /// Interaction logic for About.xaml
    /// </summary>
    public partial class About : UserControl
    {
        public About()
        {
            InitializeComponent();        
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Any language other than ZHCN falls through to the English image, so a new language
            // needs no change here.
            if (LanguageHelper.LanguageType == LanguageType.ZHCN)
                Image.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/wechat.png"));
            else
                Image.Source = new BitmapImage(new Uri("pack://application:,,,/Assets/website-en.png"));
        }
    }
}

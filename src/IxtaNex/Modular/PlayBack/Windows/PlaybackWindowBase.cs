using System;
using System.ComponentModel;
using System.Windows;
using Wit.SDK.Modular.Language.Entity;

namespace Wit.IxtaNex.Modular.PlayBack
{
    /// <summary>
    /// What the three playback windows share: file choice, play and pause, export, and hiding
    /// instead of closing, since each window is reused on every open.
    /// </summary>
    public class PlaybackWindowBase : Window
    {
        private Action loadPlayFile, chooseFile, controlBtnClick, exportFile;

        /// <summary>
        /// Binds the window to its view model's actions; exportFile is null where there is none.
        /// </summary>
        protected void Bind(object viewModel, Lang title, Action loadPlayFile, Action chooseFile, Action controlBtnClick, Action exportFile)
        {
            DataContext = viewModel;
            Title = title.ToString();
            this.loadPlayFile = loadPlayFile;
            this.chooseFile = chooseFile;
            this.controlBtnClick = controlBtnClick;
            this.exportFile = exportFile;
        }

        /// <summary>
        /// Loads the file chosen last time.
        /// </summary>
        protected void Window_Loaded(object sender, RoutedEventArgs e) => loadPlayFile();

        protected void Window_Closing(object sender, CancelEventArgs e)
        {
            e.Cancel = true;
            Hide();
        }

        protected void ChooseButton_Click(object sender, RoutedEventArgs e) => chooseFile();

        protected void ControlButton_Click(object sender, RoutedEventArgs e) => controlBtnClick();

        protected void ExportButton_Click(object sender, RoutedEventArgs e) => exportFile();
    }
}

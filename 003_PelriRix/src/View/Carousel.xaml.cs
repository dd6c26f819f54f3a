/*
 * Code-behind for a two-page carousel that shows one of two embedded step images and switches
 * between them. The constructor decodes both images from resource bytes. Clicking an image or the
 * Previous/Next buttons goes through ShowOtherStep, which flips which image is visible and which
 * button is enabled.
 */
using System;
using System.IO;
using System.Xaml;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using PelriRix.Properties;

namespace PelriRix.View
{
    /// <summary>
    /// Interaction logic for Carousel.xaml
    /// </summary>
    public partial class Carousel : UserControl
    {
        public Carousel()
        {
            InitializeComponent();

            BitmapImage stepOne;
            // OnLoad makes the bitmap read the whole stream during EndInit, so the image stays
            // usable after the MemoryStream is disposed at the end of the using block.
            using( MemoryStream memory = new( PelriRix.Properties.Resources.ImageStepOne ) )
            {
                stepOne = new BitmapImage();
                stepOne.BeginInit();
                stepOne.StreamSource = memory;
                stepOne.CacheOption = BitmapCacheOption.OnLoad;
                stepOne.EndInit();
            }

            BitmapImage stepTwo;
            using( MemoryStream memory = new( PelriRix.Properties.Resources.ImageStepTwo ) )
            {
                stepTwo = new BitmapImage();
                stepTwo.BeginInit();
                stepTwo.StreamSource = memory;
                stepTwo.CacheOption = BitmapCacheOption.OnLoad;
                stepTwo.EndInit();
            }

            Step1Image.Source = stepOne;
            Step2Image.Source = stepTwo;
        }

        private void ShowOtherStep( object sender, RoutedEventArgs e )
        {
            // Senders that are not an Image are ignored.
            if( sender is Image )
            {
                Image? element = sender as Image;
                // Step one leads to step two, and any other Image leads back to step one; on each
                // page only the button toward the other page is enabled.
                if( element!.Equals( Step1Image ) )
                {
                    PreviousButton.IsEnabled = true;
                    NextButton.IsEnabled = false;
                    Step1Image.Visibility = Visibility.Hidden;
                    Step2Image.Visibility = Visibility.Visible;
                }
                else
                {
                    PreviousButton.IsEnabled = false;
                    NextButton.IsEnabled = true;
                    Step2Image.Visibility = Visibility.Hidden;
                    Step1Image.Visibility = Visibility.Visible;
                }
            }
        }

        private void PreviousButton_OnClick( object sender, RoutedEventArgs e )
        {
            // The image passed is the page being left: Step2Image takes the else branch and shows
            // step one.
            ShowOtherStep( Step2Image, null ); // set as null because its not use
        }

        private void NextButton_OnClick( object sender, RoutedEventArgs e )
        {
            // Step1Image takes the first branch and shows step two.
            ShowOtherStep( Step1Image, null );
        }
    }
}

// Stand-in for BenjaminGale.Controls.ModalContentPresenter: shows its modal content over its main content.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace BenjaminGale.Controls
{
    public class ModalContentPresenter : FrameworkElement
    {
        public static readonly DependencyProperty ContentProperty = DependencyProperty.Register("Content", typeof(object),
            typeof(ModalContentPresenter), new PropertyMetadata((d, e) => ((ModalContentPresenter)d).primary.Content = e.NewValue));

        public static readonly DependencyProperty ModalContentProperty = DependencyProperty.Register("ModalContent", typeof(object),
            typeof(ModalContentPresenter), new PropertyMetadata((d, e) => ((ModalContentPresenter)d).modal.Content = e.NewValue));

        readonly Grid root = new Grid();
        readonly ContentPresenter primary = new ContentPresenter();
        readonly ContentPresenter modal = new ContentPresenter { Visibility = Visibility.Collapsed };

        public ModalContentPresenter()
        {
            root.Children.Add(primary);
            root.Children.Add(modal);
            AddVisualChild(root);
        }

        public object Content
        {
            get { return GetValue(ContentProperty); }
            set { SetValue(ContentProperty, value); }
        }

        public object ModalContent
        {
            get { return GetValue(ModalContentProperty); }
            set { SetValue(ModalContentProperty, value); }
        }

        public void ShowModalContent()
        {
            primary.IsEnabled = false;
            modal.Visibility = Visibility.Visible;
        }

        public void HideModalContent()
        {
            modal.Visibility = Visibility.Collapsed;
            primary.IsEnabled = true;
        }

        protected override int VisualChildrenCount
        {
            get { return 1; }
        }

        protected override Visual GetVisualChild(int index)
        {
            return root;
        }

        protected override Size MeasureOverride(Size availableSize)
        {
            root.Measure(availableSize);
            return root.DesiredSize;
        }

        protected override Size ArrangeOverride(Size finalSize)
        {
            root.Arrange(new Rect(finalSize));
            return finalSize;
        }
    }
}

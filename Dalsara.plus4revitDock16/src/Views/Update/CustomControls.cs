/*
 * Custom WPF elements for a count badge. PromptableBorder carries a cover image and a non-negative
 * PromptCount as dependency properties. PromptAdorner hosts a single PromptChrome whose
 * DataContext is the adorned element, so bindings in the chrome's style can read those properties.
 * PromptChrome sizes itself to 20 by 20, aligned top-right and offset 5 right and 5 up. Both
 * styled types look up their default style by their own type key.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Dalsara.plus4revitDock16.Views.Update
{
  class PromptableBorder : Border
  {
    /// <summary>
    /// Registered in the static constructor, because readonly static fields can only be set there
    /// or in their initialiser.
    /// </summary>
    public static readonly DependencyProperty CoverImageSourceProperty;
    public static readonly DependencyProperty PromptCountProperty;

    public ImageSource CoverImageSource
    {
      get { return (ImageSource)GetValue(CoverImageSourceProperty); }
      set { SetValue(CoverImageSourceProperty, value); }
    }

    public int PromptCount
    {
      get { return (int)GetValue(PromptCountProperty); }
      set { SetValue(PromptCountProperty, value); }
    }

    public PromptableBorder()
      : base()
    {

    }

    static PromptableBorder()
    {
      CoverImageSourceProperty = DependencyProperty.Register(
        "CoverImageSource",
        typeof(ImageSource),
        typeof(PromptableBorder),
        new UIPropertyMetadata(null));

      // Defaults to 0, and every set value passes through the coerce callback, which clamps it to
      // zero or more.
      PromptCountProperty = DependencyProperty.Register(
        "PromptCount",
        typeof(int),
        typeof(PromptableBorder),
        new FrameworkPropertyMetadata(
          0,
          new PropertyChangedCallback(PromptCountChangedCallBack),
          new CoerceValueCallback(CoercePromptCountCallback)));

      // Makes WPF look up the default style keyed by PromptableBorder instead of the base Border
      // style.
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PromptableBorder), new FrameworkPropertyMetadata(typeof(PromptableBorder)));
    }

    private static object CoercePromptCountCallback(
          DependencyObject d, object value)
    {
      int promptCount = (int)value;
      // Clamps negatives: -3 becomes 0, while 7 stays 7.
      promptCount = Math.Max(0, promptCount);
      return promptCount;
    }

    public static void PromptCountChangedCallBack(
      DependencyObject d,
      DependencyPropertyChangedEventArgs e)
    {
    }
  }

  class PromptAdorner : Adorner
  {
    PromptChrome _chrome;

    /// <summary>
    /// Always one child, matching GetVisualChild, which returns the chrome for any index.
    /// </summary>
    protected override int VisualChildrenCount
    {
      get { return 1; }
    }

    public PromptAdorner(UIElement adornedElement)
      : base(adornedElement)
    {
      _chrome = new PromptChrome();
      // The chrome's bindings resolve against the adorned element, for example its PromptCount.
      _chrome.DataContext = adornedElement;
      AddVisualChild(_chrome);
    }

    protected override Visual GetVisualChild(int index)
    {
      return _chrome;
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
      // The chrome gets the adorner's full bounds; PromptChrome then positions itself within them.
      _chrome.Arrange(new Rect(arrangeBounds));
      return (arrangeBounds);
    }
  }

  class PromptChrome : Control
  {

    static PromptChrome()
    {
      FrameworkElement.DefaultStyleKeyProperty.OverrideMetadata(typeof(PromptChrome), new FrameworkPropertyMetadata(typeof(PromptChrome)));
    }

    protected override Size ArrangeOverride(Size arrangeBounds)
    {
      // Size, alignment and a new transform are set on each arrange pass. With X = 5 and Y = -5,
      // the badge sits partly outside the top-right corner of the adorned element.
      this.Width = 20;
      this.Height = 20;
      this.HorizontalAlignment = System.Windows.HorizontalAlignment.Right;
      this.VerticalAlignment = System.Windows.VerticalAlignment.Top;
      TranslateTransform translateTransform = new TranslateTransform();
      translateTransform.X = 5;
      translateTransform.Y = -5;
      this.RenderTransform = translateTransform;
      return base.ArrangeOverride(arrangeBounds);
    }
  }
}

/*
 * A TextBox-based, templated news banner that exposes a title and content string and a ShowHide
 * flag. Its template must contain an IconButton named HideNews. A click on that button resolves
 * IBreakingNewsService from the service locator and calls SetHideStatus(false).
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Cyravex.Base.Services;
using Cyravex.ServiceLocation;
using Cyravex.Windows;
using Cyravex.Windows.Controls.Button;

namespace Cyravex.Base.Windows.SelectionTool.Controls.ContentControl
{
    public class BreakingNewsControl : System.Windows.Controls.TextBox
    {
        public static readonly DependencyProperty NewsTitleProperty;
        public static readonly DependencyProperty NewsContentProperty;
        public static readonly DependencyProperty ShowHideProperty;
        /// <summary>
        /// OnApplyTemplate throws if the template has no IconButton with this name.
        /// </summary>
        private const string HideNews = "HideNews";

        static BreakingNewsControl()
        {
            NewsTitleProperty = DependencyProperty.Register("NewsTitle", typeof (string), typeof (BreakingNewsControl), new PropertyMetadata(string.Empty));
            NewsContentProperty = DependencyProperty.Register("NewsContent", typeof (string), typeof (BreakingNewsControl), new PropertyMetadata(string.Empty));
            // The default is true. The property is registered as attached, so it can also be set
            // on other elements with this property key.
            ShowHideProperty = DependencyProperty.RegisterAttached("ShowHide", typeof (bool), typeof (BreakingNewsControl), new PropertyMetadata(true));
            DefaultStyleKeyProperty.OverrideMetadata(typeof (BreakingNewsControl), new FrameworkPropertyMetadata(typeof (BreakingNewsControl)));
        }

        public string NewsContent
        {
            get => (string) GetValue(NewsContentProperty);
            set => SetValue(NewsContentProperty, value);
        }

        public string NewsTitle
        {
            get => (string) GetValue(NewsTitleProperty);
            set => SetValue(NewsTitleProperty, value);
        }

        public bool ShowHide
        {
            get => (bool) GetValue(ShowHideProperty);
            set => SetValue(ShowHideProperty, value);
        }

        /// <summary>
        /// Throws rather than returning null, so a template without the part fails when it is
        /// applied.
        /// </summary>
        private T GetTemplateChild<T>(string childName) where T : FrameworkElement
        {
            var templateChild = GetTemplateChild(childName) as T;
            if (templateChild == null)
            {
                throw new Exception($"The template of {nameof(BreakingNewsControl)} need a {typeof (T)} with name '{childName}'.");
            }
            return templateChild;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Each template application hooks the Click event of that template's button to
            // OnHideNews.
            this.GetTemplateChild<Cyravex.Windows.Controls.Button.IconButton>(HideNews).RegistControlEvent(ButtonBase.ClickEvent, OnHideNews, true);
        }

        private void OnHideNews()
        {
            // The service is resolved at every click rather than once, so the registration current
            // at click time is used.
            var breakingNewsService = ServiceLocator.Current.GetInstance<IBreakingNewsService>();
            breakingNewsService.SetHideStatus(false);
        }
    }
}

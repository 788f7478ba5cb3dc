/*
 * Turns a Current/Maximum ratio into a list of RatingItem flags, one per rating icon, for the
 * template to render with the fill and unfill templates. Any change to Current, Maximum or
 * RatingCount rebuilds the whole Ratings list and assigns a new list rather than changing the old
 * one. Ratings stays null until one of those three properties changes, because default values do
 * not call change callbacks.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace Cyravex.Base.Windows.SelectionTool.Controls.Rating
{
    public class Rating : Control
    {
        /// <summary>
        /// Defaults to 0; compared against Maximum to get the filled share.
        /// </summary>
        public static readonly DependencyProperty CurrentProperty = DependencyProperty.RegisterAttached("Current",
            typeof(int),
            typeof(Rating),
            new PropertyMetadata(0, OnCurrentChanged));

        /// <summary>
        /// Defaults to 1. A Maximum of 0 is treated as an empty rating rather than divided by.
        /// </summary>
        public static readonly DependencyProperty MaximumProperty = DependencyProperty.RegisterAttached("Maximum",
            typeof(int),
            typeof(Rating),
            new PropertyMetadata(1, OnMaximumChanged));

        /// <summary>
        /// Number of icons, default 5. A value of 0 or below produces an empty Ratings list,
        /// because the loop never runs.
        /// </summary>
        public static readonly DependencyProperty RatingCountProperty = DependencyProperty.RegisterAttached("RatingCount",
            typeof(int),
            typeof(Rating),
            new PropertyMetadata(5, OnRatingCountChanged));

        public static readonly DependencyProperty RatingIconFillTemplateProperty =
            DependencyProperty.RegisterAttached("RatingIconFillTemplate",
                typeof(ControlTemplate),
                typeof(Rating),
                new PropertyMetadata(null));

        public static readonly DependencyProperty RatingIconUnfillTemplateProperty =
            DependencyProperty.RegisterAttached("RatingIconUnfillTemplate",
                typeof(ControlTemplate),
                typeof(Rating),
                new PropertyMetadata(null));

        /// <summary>
        /// Output of UpdateRating, replaced as a whole on each recalculation.
        /// </summary>
        public static readonly DependencyProperty RatingsProperty = DependencyProperty.RegisterAttached("Ratings",
            typeof(IEnumerable<RatingItem>),
            typeof(Rating),
            new PropertyMetadata(null));

        static Rating()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(Rating), new FrameworkPropertyMetadata(typeof(Rating)));
        }

        public int Current
        {
            get => (int)GetValue(CurrentProperty);
            set => SetValue(CurrentProperty, value);
        }

        public int Maximum
        {
            get => (int)GetValue(MaximumProperty);
            set => SetValue(MaximumProperty, value);
        }

        public int RatingCount
        {
            get => (int)GetValue(RatingCountProperty);
            set => SetValue(RatingCountProperty, value);
        }

        public ControlTemplate RatingIconFillTemplate
        {
            get => (ControlTemplate)GetValue(RatingIconFillTemplateProperty);
            set => SetValue(RatingIconFillTemplateProperty, value);
        }

        public ControlTemplate RatingIconUnfillTemplate
        {
            get => (ControlTemplate)GetValue(RatingIconUnfillTemplateProperty);
            set => SetValue(RatingIconUnfillTemplateProperty, value);
        }

        public IEnumerable<RatingItem> Ratings
        {
            get => (IEnumerable<RatingItem>)GetValue(RatingsProperty);
            set => SetValue(RatingsProperty, value);
        }

        private static void OnCurrentChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            UpdateRating(dependencyObject);
        }

        private static void OnMaximumChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            UpdateRating(dependencyObject);
        }

        private static void OnRatingCountChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs e)
        {
            UpdateRating(dependencyObject);
        }

        private static void UpdateRating(DependencyObject dependencyObject)
        {
            if (!(dependencyObject is Rating rating))
            {
                return;
            }

            // Fraction of the maximum reached. A Current above Maximum gives a value above 1,
            // which fills every icon.
            var currentPercentage = rating.Maximum == 0 ? 0d : rating.Current / (double)rating.Maximum;
            // Share of the whole that one icon stands for, for example 0.2 with five icons.
            var percentagePerRating = 1d / rating.RatingCount;
            int fillRatings;
            if (currentPercentage < 0.05) //0 to 4,99% fill no rating circle
            {
                fillRatings = 0;
            }
            else
            {
                // Rounds up, so any partly reached icon counts as filled. With Current 3, Maximum
                // 10 and RatingCount 5: 0.3 / 0.2 = 1.5, ceiling 2, so two icons are filled.
                fillRatings = Convert.ToInt32(Math.Ceiling(currentPercentage / percentagePerRating));
            }

            var ratings = new List<RatingItem>();
            // The first fillRatings items are filled and the rest stay unfilled, so filled icons
            // always come first.
            for (var ratingCounter = 0; ratingCounter < rating.RatingCount; ratingCounter++)
            {
                ratings.Add(ratingCounter >= fillRatings
                    ? new RatingItem()
                    : new RatingItem { IsFilled = true });
            }

            rating.Ratings = ratings;
        }
    }
}

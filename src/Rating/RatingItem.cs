/*
 * One icon's state in a Rating's list; unfilled unless set.
 */
namespace Cyravex.Base.Windows.SelectionTool.Controls.Rating
{
    public class RatingItem
    {
        public bool IsFilled { get; set; }
    }
}

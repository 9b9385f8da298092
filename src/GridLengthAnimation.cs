using System.Windows;
using System.Windows.Media.Animation;

namespace Rendara;

/// <summary>Animates a GridLength (a column width) from <see cref="From"/> to <see cref="To"/>, easing out.</summary>
public sealed class GridLengthAnimation : AnimationTimeline
{
    public static readonly DependencyProperty FromProperty =
        DependencyProperty.Register(nameof(From), typeof(GridLength), typeof(GridLengthAnimation));
    public static readonly DependencyProperty ToProperty =
        DependencyProperty.Register(nameof(To), typeof(GridLength), typeof(GridLengthAnimation));

    public GridLength From { get => (GridLength)GetValue(FromProperty); set => SetValue(FromProperty, value); }
    public GridLength To { get => (GridLength)GetValue(ToProperty); set => SetValue(ToProperty, value); }

    public override Type TargetPropertyType => typeof(GridLength);

    /// <summary>
    /// Freezable cloning calls this to get a blank instance of the same type. Returning the base
    /// type would lose From and To.
    /// </summary>
    protected override Freezable CreateInstanceCore() => new GridLengthAnimation();

    public override object GetCurrentValue(object defaultOriginValue, object defaultDestinationValue, AnimationClock animationClock)
    {
        // Cubic ease-out. Progress p maps to 1 − (1 − p)³, so p = 0.5 gives 0.875. A null
        // progress, before the clock runs, counts as 0 and yields From.
        double eased = 1 - Math.Pow(1 - (animationClock.CurrentProgress ?? 0), 3);
        // The unit comes from To only, so From's GridUnitType is ignored. Both ends should use the
        // same unit.
        return new GridLength(From.Value + (To.Value - From.Value) * eased, To.GridUnitType);
    }
}

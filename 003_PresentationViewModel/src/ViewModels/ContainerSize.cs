/*
 * Carries a width and height; Ratio divides them, so a zero Height gives infinity or NaN.
 */
namespace Presentation.ViewModel.ViewModels;

public record ContainerSize(double Width, double Height)
{
    public double Ratio => Width / Height;
}

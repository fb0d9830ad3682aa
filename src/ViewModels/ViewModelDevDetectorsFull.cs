/*
 * Declares an empty view-model class; the parameterless constructor performs nothing.
 */
namespace LoopCalc.ViewModels
{
    public class ViewModelDevDetectorsFull
    {
        public ViewModelDevDetectorsFull()
        {

        }

    }
}

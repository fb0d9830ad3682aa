/*
 * Declares an empty view-model class with a constructor doing nothing.
 */
namespace LoopCalc.ViewModels
{
    public class ViewModelLoopLength
    {
        public ViewModelLoopLength()
        {

        }

    }
}

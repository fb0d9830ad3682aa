/*
 * Declares an empty internal view-model class whose constructor does no work.
 */
namespace LoopCalc.ViewModels
{
    class ViewModelHelp
    {
        public ViewModelHelp()
        {

        }

    }
}

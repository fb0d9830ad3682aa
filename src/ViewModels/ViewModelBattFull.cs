/*
 * Declares an empty view-model class; its parameterless constructor performs no work.
 */
using System.Windows;
using System.Windows.Media.Animation;


namespace LoopCalc.ViewModels
{
    public class ViewModelBattFull
    {
        public ViewModelBattFull()
        {            
                       
        }

    }
}

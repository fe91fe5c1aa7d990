/*
 * Contract with Show and Close calls for a wait indicator.
 */
namespace Aldavel.ViewModel.CommonControls;

public interface IWaitService
{
    void Show();
    void Close();
}

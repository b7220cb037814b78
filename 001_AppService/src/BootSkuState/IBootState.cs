/*
 * Declares one operation that makes an implementer conform to a state.
 */
namespace AppService.BootSkuState
{
	public interface IBootState
	{
		void ConformToState();
	}
}

/*
 * Hands out port numbers, takes them back, and checks whether a port number is valid.
 */
namespace AppService.Connection
{
	public interface IPortStore
	{
		int Obtain();
		void Release(int port);
		bool IsValid(int port);
	}
}

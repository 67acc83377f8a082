/*
 * Declares two operations that each take a text message and return nothing, differing only by
 * name.
 */
namespace Velneria.Lib.XF.Services
{
	public interface IMessageService
    {
        void LongMessage(string message);
        void ShortMessage(string message);
    }
}

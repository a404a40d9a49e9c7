// Stand-in for Unity's Boo runtime (Boo.Lang): the interface of a callable value.
namespace Boo.Lang
{
	public interface ICallable
	{
		object Call(object[] args);
	}
}

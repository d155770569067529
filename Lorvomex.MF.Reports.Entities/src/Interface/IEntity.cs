/*
 * Requires a readable and writable Id of the chosen key type.
 */
namespace Lorvomex.MF.Reports.Entities.Interface
{
	public interface IEntity<TKey>
	{
		TKey Id { get; set; }
	}
}

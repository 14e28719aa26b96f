/*
 * A view model exposing one attachment; T is covariant because it is only returned.
 */
namespace Welvidor.WPFAPI.ViewModels.Generic.Interfaces
{
	public interface IAttachmentHostVM<out T>
	{
		T Attachment { get; }
	}
}

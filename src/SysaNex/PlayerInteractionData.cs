/*
 * Stack-only ref struct carrying an interaction event, a hold flag and a hold time.
 */
namespace SysaNex
{
    public ref struct PlayerInteractionData
    {
	    public InteractionEvent evt;
	    public bool holdingInteraction;
	    public float holdTime;
    }
}

/// <summary>
/// Separate checks for currency and energy, plus UseResources to spend; nothing in the interface
/// ties these calls together.
/// </summary>
public interface IBurnable
{
	bool CanAffordCurrency(); 
	bool CanAffordEnergy(); 
	void UseResources();
}

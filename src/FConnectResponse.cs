/// <summary>
/// Carries two flags set once by the constructor: whether a connection succeeded and whether to
/// reward.
/// </summary>
public class FConnectResponse
{
	public bool connectionSucceeded { get; private set; }
	public bool shouldReward { get; private set; }
	
	public FConnectResponse(bool connectionSucceeded, bool shouldReward)
	{
		this.connectionSucceeded = connectionSucceeded;
		this.shouldReward = shouldReward;
	}
}

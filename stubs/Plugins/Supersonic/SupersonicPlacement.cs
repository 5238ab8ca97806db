// Stand-in for Supersonic's rewarded video placement (SupersonicPlacement): the reward a watched
// video gives. The stand-in never has a video, so none is ever made by it.
public class SupersonicPlacement
{
    private readonly string m_RewardName;
    private readonly int m_RewardAmount;

    public SupersonicPlacement(string rewardName, int rewardAmount)
    {
        m_RewardName = rewardName;
        m_RewardAmount = rewardAmount;
    }

    public string getRewardName()
    {
        return m_RewardName;
    }

    public int getRewardAmount()
    {
        return m_RewardAmount;
    }
}

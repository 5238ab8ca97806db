using LanbeTia.Unity.Mmaf;

/// <summary>
/// Data object holding the coach commentary
/// </summary>
public class CoachCommentary
{
    //Edited internally to ensure only one Positive and Negative phrase are used
    private bool m_PositiveUsed;
    private bool m_NegativeUsed;
    public CoachCommentary()
    {

    }
    
    //One line of positive and one line of negative based on winning
    public string GetIBRCommentary(RoundStamp stamp)
    {
        string text = string.Empty;

        // Both flags are reset here, so each call can add one positive and one negative line.
        m_PositiveUsed = false;
        m_NegativeUsed = false;

        var moves = stamp.MovesUsed();
        var damageTaken = stamp.DamageTaken();
        var damageDealt = stamp.DamageDealt();
        var blocked = stamp.DamageBlocked();

        // Moves pass at Limit / 4, which is 7 with a limit of 30; damage taken passes at 10 or
        // less, and dealt and blocked damage at 10 or more.
        text = GetOutcome( text, moves,     Deck.Limit / 4,  true,  "coach-moveused-positive",      "coach-moveused-negative" );
        text = GetOutcome( text, damageTaken,      10,  false, "coach-damagetaken-positive", "coach-damagetaken-negative" );
        text = GetOutcome( text, damageDealt,      10,   true,  "coach-damagedealt-positive", "coach-damagedealt-negative" );
        text = GetOutcome( text, blocked,          10,   true,  "coach-blocked-positive",     "coach-blocked-negative"    );

        return text;
    }

    private string GetOutcome( string current, int value, int requirement, bool greaterThan, string positive, string negative )
    {
        // Checks run in order, so the first passing stat gives the positive line and the first
        // failing stat gives the negative one.
        if ( m_PositiveUsed && m_NegativeUsed )
        {
            return current;
        }

        bool usingPositive = false;

        if ( greaterThan && value >= requirement)
        {
            usingPositive = true;
        }
        else if ( !greaterThan && value <= requirement )
        {
            usingPositive = true;
        }


        if ( usingPositive )
        {
            if ( !m_PositiveUsed )
            {
                m_PositiveUsed = true;
                current = AddText( current, positive );
            }
        }
        else
        {
            if ( !m_NegativeUsed )
            {
                m_NegativeUsed = true;
                current = AddText( current, negative );
            }
        }

        return current;
    }

    private string AddText( string text, string add )
    {
        string outString = text;
        
        // Lines are joined with a newline only when text already exists, so the result has no
        // leading blank line.
        if ( outString != string.Empty )
        {
            outString += "\n";
        }
        //Localise the coach dialog
        outString += Singleton<Localiser>.Instance.Localise( add ); 

        return outString;
    }
}

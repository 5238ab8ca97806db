using System;
using System.Collections.Generic;
using System.Linq;
using LanbeTia.Unity.Mmaf;


/// <summary>
/// Data object holding the collection of skills
/// </summary>
public class Deck : IGameData
{
    /// <summary>
    /// A deck is valid only with exactly Limit skills, never fewer.
    /// </summary>
    public bool IsValid { get { return Skills.Count == Limit; } }
    public bool IsFull { get { return Skills.Count >= Limit; } }
    public int Count { get { return Skills.Count; } }
    public string Id { get { return State.Id; } }
    public string Name { get { return State.Name; } }
    public DeckTitle Title { get; private set; }

    public List<Skill> Skills { get; private set; }
    public DeckState State { get; private set; }
    public Tuple<int, int> CategoryBreakdown { get; private set; }
    public SortedList<SecondaryType, int> SecondaryBreakdown { get; private set; }
    public Dictionary<BodyPart, int> TargetBreakdown { get; private set; }
    public Dictionary<int, int> StaminaCurve { get; private set; }
    public const int Limit = 40;

    public Deck()
    {
        State = new DeckState();
        Skills = new List<Skill>();
        CalculateBreakdown();
    }

    public Deck( List<Skill> skills ) : this()
    {
        CreateDeck( skills );
    }

    public Deck( DeckState state ) : this()
    {
        CreateDeck( state );
    }

    /// <summary>
    /// Copies of one skill allowed in a deck: one more for each level of the skill.
    /// </summary>
    public static int GetMaxCards( int level )
    {
        return level + 1;
    }

    /// <summary>
    /// Disciplines whose skills may go in a deck: every one but None and Misc.
    /// </summary>
    public static List<Discipline> GetValidDeckDisciplines()
    {
        var disciplines = Utilities.GetValues<Discipline>();
        disciplines.Remove( Discipline.None );
        disciplines.Remove( Discipline.Misc );
        return disciplines;
    }
    
    public void CreateDeck( List<Skill> skills )
    {
        Skills = new List<Skill>( skills );
        CalculateBreakdown();
    }
    
    public void CreateDeck( DeckState state )
    {
        State = DeckState.Clone( state );
        Title = state.GetDeckTitle();
        
        //Create the deck object
        List<Skill> skillList = new List<Skill>();
        
        for ( int i = 0; i < state.Skills.Count; i++ )
        {
            var skill = Singleton<Data>.Instance.Skills.GetSkill( state.Skills[ i ] );
            // Each skill is cloned so changes to the deck never reach the shared skill data.
            skillList.Add( Skill.Clone( skill ) );
        }
        
        Skills = skillList;
        CalculateBreakdown();
    }

    //Pass the current deck state, which just has the skill ids, and deck
    //id
    public DeckState CreateDeckState(bool copyName = true)
    {
        DeckState state = new DeckState();
        state.SetSkills(Skills);

        // An empty Id is not copied, so the new state keeps whatever Id DeckState sets by default.
        if (State.Id != string.Empty)
        {
            state.SetId(State.Id);
        }

        // A deck that no title matches keeps the default name.
        if (copyName && Title != null)
        {
            state.SetName( Title, State.Name );
        }

        return state;
    }
    
    //Calculate how many of each category, type, ect to do analysis
    public void CalculateBreakdown()
    {
        CategoryBreakdown = new Tuple<int, int>( 0, 0 );
        SecondaryBreakdown = new SortedList<SecondaryType, int>();
        TargetBreakdown = new Dictionary<BodyPart, int>();
        TargetBreakdown.Add( BodyPart.Head, 0 );
        TargetBreakdown.Add( BodyPart.Torso, 0 );
        TargetBreakdown.Add( BodyPart.Leg, 0 );

        StaminaCurve = new Dictionary<int, int>();

        // Keys run from 0 to 10, but costs of 7 or more all go into key 7, so keys 8 to 10 stay at
        // zero.
        for ( int i = 0; i < 11; i++ )
        {
            StaminaCurve.Add( i, 0 );
        }

        for ( int i = 0; i < Skills.Count; i++ )
        {
            Skill skill = Skills[ i ];

            // Every skill that is not Offence counts toward B, so A plus B always equals the skill
            // count.
            if ( skill.Move.Category == Category.Offence )
            {
                CategoryBreakdown.A += 1;
            }
            else
            {
                CategoryBreakdown.B += 1;
            }

            if ( skill.HasSecondary() )
            {
                var type = skill.Secondary.Attribute;

                if ( !SecondaryBreakdown.ContainsKey( type ) )
                {
                    SecondaryBreakdown.Add( type, 0 );
                }

                SecondaryBreakdown[ type ] += 1;
            }

            for ( int x = 0; x < skill.Move.Targets.Count; x++ )
            {
                // A target missing from Head, Torso or Leg throws, because only those three keys
                // are seeded.
                TargetBreakdown[ skill.Move.Targets[ x ] ] += 1;
            }

            if ( skill.Stamina < 7 )
            {
                StaminaCurve[ skill.Stamina ] += 1;
            }
            else
            {
                StaminaCurve[ 7 ] += 1;
            }
        }

    }

    public void AddSkill( Skill skill, FighterProfile fighter )
    {
        // Copies of a skill are added up to the card limit for the fighter's level of it; new
        // skills go to the front of the list.
        if ( GetSkillCount( skill.Id ) < GetMaxCards( fighter.Skills.GetLevel( skill.Id ) ) )
        {
            Skills.Insert(0, Skill.Clone(skill));
            CalculateBreakdown();
        }
    }
    
    public void RemoveSkill( Skill skill )
    {
        Skill existingCard = Skills.FindById( skill.Id );
        
        if ( existingCard != null )
        {
            Skills.Remove( existingCard );
            CalculateBreakdown();
        }
    }
    
    public bool HasSkill( Skill skill )
    {
        return Skills.FindById( skill.Id ) != null;
    }

    public int GetSkillCount( string id )
    {
        return Skills.FindAll( s => s.Id == id ).Count;
    }

    /// <summary>
    /// Fills the free places with the fighter's learnt skills, highest level first, each up to
    /// its card limit, then takes the title that matches.
    /// </summary>
    public void Autofill( FighterProfile fighter )
    {
        var states = fighter.Skills.States.OrderByDescending( s => s.Level ).ToList();

        for ( int i = 0; i < states.Count && !IsFull; i++ )
        {
            var skill = Singleton<Data>.Instance.Skills.GetSkill( states[ i ].Id );

            // A learnt skill no longer in the data adds nothing.
            while ( skill != null && !IsFull && GetSkillCount( skill.Id ) < states[ i ].GetMaxCards() )
            {
                Skills.Add( Skill.Clone( skill ) );
            }
        }

        CalculateBreakdown();
        UpdateDeckTitle();
    }

    public void UpdateDeckTitle()
    {
        var title = Singleton<Data>.Instance.Combat.GetMatchingDeckTitle( this );

        if ( title != null )
        {
            Title = title;
            State.SetName( title, title.Name );
        }
    }

    //Remove all skills
    public void Clear()
    {
        Skills = new List<Skill>();
        CalculateBreakdown();
    }

    //Randomise the skills
    public void Shuffle()
    {
        // The breakdown is not recalculated because shuffling leaves the counts unchanged.
        Skills = Skills.Shuffle();
    }
}

using System;
using System.Collections.Generic;
using System.Linq;


/// <summary>
/// Data object holding the collection of skills
/// </summary>
public class Deck : IGameData
{
    /// <summary>
    /// A deck is valid only with exactly Limit skills, never fewer.
    /// </summary>
    public bool IsValid { get { return Skills.Count == Limit; } }
    public string Id { get { return State.Id; } }

    public List<Skill> Skills { get; private set; }
    public DeckState State { get; private set; }
    public Tuple<int, int> CategoryBreakdown { get; private set; }
    public SortedList<SecondaryType, int> SecondaryBreakdown { get; private set; }
    public Dictionary<BodyPart, int> TargetBreakdown { get; private set; }
    public Dictionary<int, int> StaminaCurve { get; private set; }
    public const int Limit = 30;

    public Deck()
    {
        State = new DeckState();
        Skills = new List<Skill>();
        CalculateBreakdown();
    }
    
    public void CreateDeck( List<Skill> skills )
    {
        Skills = new List<Skill>( skills );
        CalculateBreakdown();
    }
    
    public void CreateDeck( DeckState state )
    {
        State = DeckState.Clone( state );
        
        //Create the deck object
        List<Skill> skillList = new List<Skill>();
        
        for ( int i = 0; i < state.Skills.Count; i++ )
        {
            var skill = Singleton<Data>.Instance.Skills.GetSkill( state.Skills[ i ].Id );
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

        if (copyName)
        {
            state.SetName( State.Name );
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

    public void AddSkill( Skill skill )
    {
        Skill existingCard = Skills.FindById( skill.Id );

        // The same skill id is never added twice; new skills go to the front of the list.
        if (existingCard == null)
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

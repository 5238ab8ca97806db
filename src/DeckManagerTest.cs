/*
 * Draws a test screen that lets the user pick a discipline and then a category, browse the
 * matching skills with filter and sort buttons, inspect one skill, and build or edit decks. OnGUI
 * runs every GUI pass and picks which panels to draw from the nullable m_Discipline and m_Category
 * and from m_Skill and m_Deck, so a button click changes state that shows up on the next pass. The
 * skill lists form a chain: GetViewableMoves narrows m_AllSkills into m_ViewableSkills, and filter
 * and sort buttons replace m_FilteredSkills. Learned-skill state, "changed" markers and saved
 * decks live in GameState.Fighter, which this screen reads and writes.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;
using System.Collections.Generic;
using System.Linq;
using System;

public class DeckManagerTest : MonoBehaviour
{
	/// <summary>
	/// Start can leave all three lists pointing at one instance. Filters and sorts always build new
	/// lists and never change these in place, so m_AllSkills keeps its contents.
	/// </summary>
	private List<Skill> 		m_AllSkills;
	private List<Skill>			m_ViewableSkills;
	private List<Skill>			m_FilteredSkills;

	private Vector2 			m_SkillScrollPos;
	private Vector2				m_DeckScrollPos;

	/// <summary>
	/// Null means the step has not been chosen yet. A value of None means no narrowing on that axis
	/// in GetViewableMoves.
	/// </summary>
	private Discipline?			m_Discipline;
	private Category?			m_Category;

	/// <summary>
	/// While m_Skill is set, the viewer is drawn and the filter, sort and test panels are hidden.
	/// While m_Deck is null, the deck list is shown instead of the deck editor.
	/// </summary>
	private Skill 				m_Skill;
	private Deck				m_Deck;

	/// <summary>
	/// Background style for even rows of the skill list, so the rows alternate.
	/// </summary>
	private GUIStyle			m_Style;

	void Awake()
	{
		m_Style = new GUIStyle();
		// Fills a 600x1 strip with translucent cyan to use as the row background.
		m_Style.normal.background = MakeTex( 600, 1, new Color( 0, 1, 1f, 0.1f ) );
	}

	void Start()
	{
		m_AllSkills = Data.Instance.Skills.AllSkills;
		m_ViewableSkills = m_AllSkills;
		m_FilteredSkills = m_ViewableSkills;

		m_Discipline = null;
		m_Category = null;
	}

	/// <summary>
	/// Narrows by discipline first and then by category, and skips whichever axis is None. For
	/// example, Discipline None with Category Defence gives every Defence skill. Resetting
	/// m_FilteredSkills at the end drops any earlier filter or sort.
	/// </summary>
	private void GetViewableMoves()
	{
		if( m_Discipline != null && m_Category != null )
		{
			// This copy is what remains when Discipline is None.
			var value = new List<Skill>( m_AllSkills );

			if( m_Discipline != Discipline.None )
			{
				value = new List<Skill>( m_AllSkills.FindAll( obj => obj.Move.Discipline == m_Discipline ) );
			}

			if( m_Category != Category.None )
			{
				value = new List<Skill>( value.FindAll( obj => obj.Move.Category == m_Category ) );
			}

			m_ViewableSkills = value;
		}
		else
		{
			m_ViewableSkills = m_AllSkills;
		}

		m_FilteredSkills = m_ViewableSkills;
	}

	/// <summary>
	/// Each step is shown only while the one before it is chosen: both null shows the discipline
	/// picker, a discipline with no category shows the category picker, and otherwise the skill
	/// list is shown.
	/// </summary>
	void OnGUI() 
	{
		GUILayout.BeginHorizontal();

		if( m_Discipline == null && m_Category == null )
		{
			DrawDiscipline();
		}
		else if( m_Discipline != null && m_Category == null )
		{
			DrawCategory();
		}
		else
		{
			DrawSkillList();

			if( m_Skill == null )
			{
				DrawFilters();
				DrawSorters();
				DrawTestButtons();
			}
		}

		// The viewer can sit beside any panel, because a skill can also be opened from the deck
		// editor.
		if( m_Skill != null )
		{
			DrawSkill();
		}

		GUILayout.Space( 30f );

		if( m_Deck == null )
		{
			DrawDeckList();
		}
		else
		{
			DrawDeck();
		}

		GUILayout.EndHorizontal();	
	}

	private void DrawDiscipline()
	{
		var values = Utilities.GetValues<Discipline>();
		GUILayout.BeginVertical( GUILayout.Width( 100 ) );
		GUILayout.Box( "Discipline" );

		for( int i = 0; i < values.Count; ++i )
		{
			if( GUILayout.Button ( values[ i ].ToString() ) )
			{
				m_Discipline = values[ i ];
			}
		}

		GUILayout.EndVertical();
	}

	/// <summary>
	/// Back clears only the discipline, which returns OnGUI to the discipline picker.
	/// </summary>
	private void DrawCategory()
	{
		var values = Utilities.GetValues<Category>();

		GUILayout.BeginVertical( GUILayout.Width( 100 ) );

		if( GUILayout.Button( "Back" ) )
		{
			m_Discipline = null;
		}

		GUILayout.Box( "Category" );

		for( int i = 0; i < values.Count; ++i )
		{
			if( GUILayout.Button( values[ i ].ToString() ) )
			{
				m_Category = values[ i ];
				// The category must be set before this call, because GetViewableMoves only filters
				// when both values are non-null.
				GetViewableMoves();
			}
		}

		GUILayout.EndVertical();
	}

	/// <summary>
	/// The header has eight boxes 75 wide. Each row below must emit exactly eight cells of the same
	/// width so the columns line up, which is why the no-secondary branch adds three empty labels.
	/// </summary>
	private void DrawSkillList()
	{
		var cellWidth = GUILayout.Width( 75 );

		GUILayout.BeginVertical();

		if( GUILayout.Button( "Back" ) )
		{
			// Clearing only the category goes back to the category picker and keeps the chosen
			// discipline.
			m_Category = null;
		}

		GUILayout.Box( "Skills" );

		GUILayout.BeginHorizontal();
		GUILayout.Box( "Id", cellWidth );
		GUILayout.Box( "Name", cellWidth );
		GUILayout.Box( "Targets", cellWidth );
		GUILayout.Box( "Value", cellWidth );
		GUILayout.Box( "Stamina", cellWidth );
		GUILayout.Box( "Secondary", cellWidth );
		GUILayout.Box( "Value 1", cellWidth );
		GUILayout.Box( "Value 2", cellWidth );
		GUILayout.EndHorizontal();

		if( m_FilteredSkills.Count() > 0 )
		{
			m_SkillScrollPos = GUILayout.BeginScrollView( m_SkillScrollPos, false, true );

			var numRows = 0;
			for( var i = 0; i < m_FilteredSkills.Count; ++i )
			{
	            var skill = m_FilteredSkills[ i ];

                // numRows goes up once per row, so even rows get the tinted style.
                if( numRows % 2 == 0 )
                {
                    GUILayout.BeginHorizontal( m_Style );
                }
                else
                {
                    GUILayout.BeginHorizontal();
                }

				// Skills already in the open deck are drawn as an inert box and cannot be selected
				// again. Selecting a skill also clears its "changed" mark.
				if( m_Deck == null || m_Deck.HasSkill( skill ) == false )
				{
		            if( GUILayout.Button ( skill.Move.Id, cellWidth ) )
		            {
		                m_Skill = skill;

						GameState.Fighter.Skills.RemoveChanged( m_Skill.Move.Id );
		            }
				}
	            else
	            {
	                GUILayout.Box ( skill.Move.Id, cellWidth );
	            }

	            var name = skill.Move.Name;
	            // Names of eight or more characters are cut to their first eight plus "..."; for
	            // example "Roundhouse" becomes "Roundhou...".
	            if( name.Length >= 8 )
	            {
	                name = name.Substring( 0, 8 ) + "...";
	            }

	            // Skills marked as changed are boxed rather than plain labels so they stand out.
	            if( GameState.Fighter. Skills.HasChanged( skill.Move.Id ) == false )
	            {
	                GUILayout.Label( name, cellWidth );
	            }
	            else
	            {
		            GUILayout.Box( name, cellWidth );
	            }

	            var valueColour = Color.red;
	            if( skill.Move.Category == Category.Defence )
	            {
	                valueColour = Color.green;
	            }

				// Joins the abbreviated targets with ", ", and the empty check keeps a leading
				// comma off. Two targets give "A, B".
				var targets = string.Empty;
				for( int j = 0; j < skill.Move.Targets.Count; ++j )
				{
					var target = skill.Move.Targets[ j ].ToString().ToAbreviatedString();
					if( targets == string.Empty )
					{
						targets += target;
					}
					else
					{
						targets += ", " + target;
					}
				}
				
				// The leading spaces push the text toward the middle of the cell.
				GUILayout.Label( "     " + targets, cellWidth );
				
	            GUILayout.Label( "        " + skill.Value.ToString().Recolour( valueColour ), cellWidth );
	            GUILayout.Label( "        " + skill.Stamina.ToString(), cellWidth );
				
	            var secondary = skill.Secondary;
	            
	            if( secondary.Attribute != SecondaryType.None )
	            {
	                GUILayout.Label( secondary.Attribute.ToString(), cellWidth );
	                GUILayout.Label( "        " + secondary.Value1.ToString(), cellWidth );
	                GUILayout.Label( "        " + secondary.Value2.ToString(), cellWidth );
	            }
	            else
	            {
	                GUILayout.Label( string.Empty, cellWidth );
	                GUILayout.Label( string.Empty, cellWidth );
	                GUILayout.Label( string.Empty, cellWidth );
	            }
	            
	            numRows++;
	        
	            GUILayout.EndHorizontal();
			}

			GUILayout.EndScrollView();
		}

		GUILayout.EndVertical();
	}

	/// <summary>
	/// GetState returning null is treated as not learned, which hides Used and Multiplier. Used
	/// shows progress toward the next level while Level + 1 &lt; MaxLevel. For example, Level 1
	/// with MaxLevel 4 shows UseCount over GetLevel(2).Requirement, while Level 3 gives 4 &lt; 4,
	/// which is false, so it shows "Max".
	/// </summary>
	private void DrawSkill()
	{
		GUILayout.BeginVertical();

		GUILayout.Box( "Skill Viewer" );
		
		DrawPair( "Is New", GameState.Fighter.Skills.HasChanged( m_Skill.Move.Id ).ToString() );
		DrawPair( "Name", m_Skill.Move.Name );
		DrawPair( "Description", m_Skill.Move.Summary );
		DrawPair( "Discipline", m_Skill.Move.Discipline.ToString() );

		if( m_Skill.HasSecondary() )
		{
			DrawPair( "Secondary", m_Skill.Secondary.Attribute.ToString() );
		}

		var state = GameState.Fighter.Skills.GetState( m_Skill.Move.Id );
		if( state != null )
		{
			DrawPair( "Level", state.Level.ToString() );
		}
		else
		{
			DrawPair( "Level", "Un-Learned" );
		}

		if( state != null && state.Level + 1 < m_Skill.MaxLevel )
		{
			DrawPair( "Used", state.UseCount + " / " + m_Skill.GetLevel( state.Level + 1 ).Requirement );
		}
		else if( state != null )
		{
			DrawPair( "Used", "Max" );
		}

		if( state != null )
		{
			DrawPair( "Multiplier", m_Skill.GetLevel( state.Level ).Multiplier.ToString() );
		}
		DrawPair( "Perks", "Some perk stuff here" );

		GUILayout.Space( 20f );

		// Deck editing appears only with a deck open and a learned skill. Add or Remove is chosen
		// by whether the deck already holds a skill with this Id.
		if( m_Deck != null && m_Skill.IsLearned() )
		{
			var skill = m_Deck.Skills.FindById( m_Skill.Id );
			if( skill == null )
			{
				if( GUILayout.Button( "Add", GUILayout.Height( 50 ) ) )
				{
					m_Deck.AddSkill( m_Skill );
				}
			}
			else
			{
				if( GUILayout.Button( "Remove", GUILayout.Height( 50 ) ) )
				{
					m_Deck.RemoveSkill( m_Skill );
				}
			}

			if( GUILayout.Button( "Increase Count", GUILayout.Height( 50 ) ) )
			{
				GameState.Fighter.Skills.IncreaseUseCount( m_Skill );
			}
		}

		// Closing clears the "changed" mark and hides the viewer, which brings the filter, sort
		// and test panels back.
		if( GUILayout.Button( "Close", GUILayout.Height( 50 ) ) )
		{
			GameState.Fighter.Skills.RemoveChanged( m_Skill.Move.Id );
			m_Skill = null;
		}

		GUILayout.EndVertical();
	}
	
	private void DrawPair( string title, string value )
	{
		var keyWidth = GUILayout.Width( 100 );
		GUILayout.BeginHorizontal();

		GUILayout.Box( title, keyWidth );
		GUILayout.Label( value );

		GUILayout.EndHorizontal();	
	}

	/// <summary>
	/// Each filter rebuilds m_FilteredSkills from m_ViewableSkills, so filters do not stack: a
	/// target filter followed by a secondary filter keeps only the secondary one, and any earlier
	/// sort is lost. FindAll runs at once inside the loop pass, so the lambda sees the current i.
	/// </summary>
	private void DrawFilters()
	{
		GUILayout.BeginVertical( GUILayout.Width( 70f ) );
		{
			GUILayout.Box( "Filters" );
	
			GUILayout.Box( "Target" );
			var targets = Utilities.GetValues<BodyPart>();
			for( int i = 0; i < targets.Count; ++i )
			{
				if( GUILayout.Button( targets[ i ].ToString() ) )
				{
					if( targets[ i ] != BodyPart.None )
					{
						m_FilteredSkills = new List<Skill>( m_ViewableSkills.FindAll( obj => obj.Move.Targets.Contains( targets[ i ] ) ) );
					}
					else
					{
						m_FilteredSkills = m_ViewableSkills;
					}
				}
			}
	
			GUILayout.Box( "Secondary" );
			var secondaries = Utilities.GetValues<SecondaryType>();
			for( int i = 0; i < secondaries.Count; ++i )
			{
				if( GUILayout.Button( secondaries[ i ].ToString() ) )
				{
					if( secondaries[ i ] != SecondaryType.None )
					{
						m_FilteredSkills = new List<Skill>( m_ViewableSkills.FindAll( obj => obj.HasSecondary( secondaries[ i ] ) == true ) );
					}
					else
					{
						m_FilteredSkills = m_ViewableSkills;
					}
				}
			}
		}
		GUILayout.EndVertical();
	}

	/// <summary>
	/// Sorts reorder the current m_FilteredSkills, so they keep the active filter. "None" restores
	/// m_ViewableSkills, which also removes the filter.
	/// </summary>
	private void DrawSorters()
	{
		GUILayout.BeginVertical( GUILayout.Width( 70f ) );

		GUILayout.Box( "Sorting" );

		if( GUILayout.Button( "None" ) )
		{
			m_FilteredSkills = m_ViewableSkills;
		}

		if( GUILayout.Button( "Newest" ) )
		{
			// Sorting a bool in descending order puts changed skills (true) first. OrderBy is
			// stable, so the earlier order holds among ties.
			m_FilteredSkills = m_FilteredSkills.OrderByDescending( obj => GameState.Fighter.Skills.HasChanged( obj.Move.Id ) == true ).ToList();
		}

		if( GUILayout.Button( "Name A->Z" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderBy( skill => skill.Move.Name ).ToList();
		}

		if( GUILayout.Button( "Name Z->A" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderByDescending( skill => skill.Move.Name ).ToList();
		}

		if( GUILayout.Button( "Stamina Lo->Hi" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderBy( skill => skill.Stamina ).ToList();
		}

		if( GUILayout.Button( "Stamina Hi->Lo" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderByDescending( skill => skill.Stamina ).ToList();
		}

		if( GUILayout.Button( "Value Lo->Hi" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderBy( skill => skill.Value ).ToList();
		}
		
		if( GUILayout.Button( "Value Hi->Lo" ) )
		{
			m_FilteredSkills = m_FilteredSkills.OrderByDescending( skill => skill.Value ).ToList();
		}

		GUILayout.EndVertical();
	}

	private void DrawTestButtons()
	{
		GUILayout.BeginVertical();
		GUILayout.Box( "Test Buttons" );

		if( GUILayout.Button( "Random Change" ) )
		{
			// Marks a random skill as changed so the highlight and "Newest" sort can be tried out.
			GameState.Fighter.Skills.AddChanged( m_AllSkills.GetRandom().Move.Id );
		}

		GUILayout.EndVertical();
	}

	/// <summary>
	/// Shows nine fixed slots: saved decks first, then one "Add Deck" slot at index Count, then
	/// "Empty". For example, three decks fill slots 0 to 2, slot 3 shows Add Deck, and slots 4 to 8
	/// show Empty. With nine or more decks there is no Add slot.
	/// </summary>
	private void DrawDeckList()
	{
		var cellWidht = GUILayout.Width( 100 );
		var deckStates = GameState.Fighter.Decks.Decks;
		
		GUILayout.BeginVertical();
		GUILayout.Box( "Deck List" );
		
		for( int i = 0; i < 9; ++i )
		{
			if( deckStates.Count > i )
			{
				GUILayout.BeginHorizontal();

				if( GUILayout.Button( deckStates[ i ].Name, cellWidht, GUILayout.Height( 40 ) ) )
				{
					// Opening a deck builds a new Deck from the stored state.
					m_Deck = new Deck();
					m_Deck.CreateDeck( deckStates[ i ] );
				}

				// After removal the list has shrunk, so the row's horizontal group is closed
				// before break to keep the Begin and End calls balanced for this pass.
				if( GUILayout.Button( "X", GUILayout.Height( 40 ) ) )
				{
					GameState.Fighter.Decks.Remove( deckStates[ i ] );
					GUILayout.EndHorizontal();
					break;
				}
				
				GUILayout.EndHorizontal();
			}
			else if( i == deckStates.Count )
			{
				if( GUILayout.Button( "Add Deck", cellWidht, GUILayout.Height( 40 ) ) )
				{
					// A new empty deck opens the editor.
					m_Deck = new Deck();
				}
			}
			else
			{
				GUILayout.Box( "Empty", cellWidht, GUILayout.Height( 40 ) );
			}
		}
		
		GUILayout.EndVertical();
	}

	/// <summary>
	/// The name field writes back into the deck state on every pass. Save stores CreateDeckState's
	/// result through UpdateDeck and then clears m_Deck, so the later null checks stop this pass
	/// from drawing a deck that has just been closed.
	/// </summary>
	private void DrawDeck()
	{
		GUILayout.BeginVertical();
		
		GUILayout.BeginHorizontal();
		
		var name = GUILayout.TextField( m_Deck.State.Name, GUILayout.Width( 150 ) );
		m_Deck.State.SetName( name );

		if( GUILayout.Button( "Save" ) )
		{
			GameState.Fighter.Decks.UpdateDeck( m_Deck.CreateDeckState( true ) );
			m_Deck = null;
		}

		GUILayout.EndHorizontal();
		
		if( GUILayout.Button( "Clear" ) )
		{
			m_Deck.Clear();
		}
		
		if( m_Deck != null )
		{
			m_DeckScrollPos = GUILayout.BeginScrollView( m_DeckScrollPos, false, true );
			
			for( int i = 0; i < m_Deck.Skills.Count; ++i )
			{
				GUILayout.BeginHorizontal();
				
				// Clicking a deck entry opens it in the viewer and clears its "changed" mark.
				if( GUILayout.Button( m_Deck.Skills[ i ].Move.Id, GUILayout.Width( 50 ) ) )
				{
					m_Skill = m_Deck.Skills[ i ];
					GameState.Fighter.Skills.RemoveChanged( m_Skill.Move.Id );
				}
				
				GUILayout.Box( m_Deck.Skills[ i ].Move.Name );
				GUILayout.EndHorizontal();
			}
			
			GUILayout.EndScrollView();
		}
		
		GUILayout.EndVertical();

		GUILayout.Space( 10f );

		GUILayout.BeginVertical();
		
		if( m_Deck != null )
		{
			GUILayout.Box( "Breakdown" );

			GUILayout.Space( 10f );

			GUILayout.Box( "Category" );
			GUILayout.BeginHorizontal();
			DrawPair( "Offense", m_Deck.CategoryBreakdown.A.ToString() );
			DrawPair( "Defense", m_Deck.CategoryBreakdown.B.ToString() );
			GUILayout.EndHorizontal();

			GUILayout.Space( 10f );

			GUILayout.Box( "Secondary" );
			// Secondaries with a zero count are hidden, while every target and stamina key is
			// listed.
			foreach( var secondary in m_Deck.SecondaryBreakdown.Keys )
			{
				if( m_Deck.SecondaryBreakdown[ secondary ] > 0 )
				{
					DrawPair( secondary.ToString(), m_Deck.SecondaryBreakdown[ secondary ].ToString() );
				}
			}

			GUILayout.Space( 10f );

			GUILayout.Box( "Targets" );
			foreach( var target in m_Deck.TargetBreakdown.Keys )
			{
				DrawPair( target.ToString(), m_Deck.TargetBreakdown[ target ].ToString() );
			}

			GUILayout.Space( 10f );

			GUILayout.Box( "Stamina" );
			foreach( var stamina in m_Deck.StaminaCurve.Keys )
			{
				DrawPair( stamina.ToString(), m_Deck.StaminaCurve[ stamina ].ToString() );
			}
		}

		GUILayout.EndVertical();
	}

	/// <summary>
	/// Builds a texture of the given size filled with one colour. Apply uploads the pixels set by
	/// SetPixels, so the texture shows them.
	/// </summary>
	private Texture2D MakeTex( int width, int height, Color col )
	{
		var pix = new Color[ width * height ];
		for ( var i = 0; i < pix.Length; ++i )
		    pix[ i ] = col;
		var result = new Texture2D( width, height );
		result.SetPixels( pix );
		result.Apply();
		
		return result;
	}
}

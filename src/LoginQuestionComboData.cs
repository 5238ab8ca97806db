/*
 * Builds a combo-box tree of fixed security questions under a "root" node. Each question is keyed
 * by an id, and the entry whose id equals selected is marked as chosen.
 */
using LanbeTia.Unity.Mmaf;

public class LoginQuestionComboData : ComboData
{
	public LoginQuestionComboData(string title, string selected) : base("root", title, false)
	{
		AddQuestion("lcd1", "What is the name of your favourite pet?", selected);
        AddQuestion("lcd2", "What is your mothers maiden name?", selected);
        AddQuestion("lcd3", "What town were you born in?", selected);
        AddQuestion("lcd4", "What was the model of your first car?", selected);
        AddQuestion("lcd5", "What is the name of your favourite film?", selected);
        AddQuestion("lcd6", "What is your MMA Federation account password?", selected);
	}
	
	private void AddQuestion(string id, string text, string selected)
	{
		// Only an exact id match is marked, so a selected id not in the list marks none.
		SubData.Add(new ComboData(id, text, id == selected));
	}
	
	/// <summary>
	/// Looks up a question node by its id, for example "lcd3".
	/// </summary>
	public ComboData GetData(string id)
	{		
		var data = SubData.Find(d => d.Id == id);
        
		return data;
	}
}

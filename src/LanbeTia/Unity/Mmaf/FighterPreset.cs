/*
 * FighterPreset is a serialized preset fighter look. It stores ids for nickname, team, skin, body,
 * head and equipment. Its Link methods, called from FighterData, replace those ids with the
 * resolved objects. Every resolved getter reads null until the matching Link method has run.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LanbeTia.Unity.Mmaf
{
	[Serializable]
	public class FighterPreset
	{
		[SerializeField]
		private string m_NicknameId;
		[SerializeField]
		private string m_TeamId;
		[SerializeField]
		private string m_SkinId;
		[SerializeField]
		private string m_BodyId;
		[SerializeField]
		private string m_HeadId;
		[SerializeField]
		private List<string> m_EquipmentIds;

		[NonSerialized]
		private NicknameProduct m_Nickname;
		[NonSerialized]
		private Team m_Team;
		[NonSerialized]
		private List<EquippableVariant> m_Equipment;
		[NonSerialized]
		private EquippableVariant m_Skin;
		[NonSerialized]
		private BodyType m_Body;
		[NonSerialized]
		private HeadType m_Head;

		public NicknameProduct Nickname
		{ 
			get { return m_Nickname; }
		}

		public Team Team
		{
			get { return m_Team; }
		}

		public List<EquippableVariant> Equipment
		{
			get { return m_Equipment.Clone (); }
		}

		public EquippableVariant Skin
		{			
			get { return m_Skin; }
		}

		public BodyType Body
		{
			get { return m_Body; }
		}

		public HeadType Head
		{
			get { return m_Head; }
		}
			
		#region Linking

		public void LinkNickname(Dictionary<string, NicknameProduct> nicknames)
		{
			// An unknown nickname id throws KeyNotFoundException.
			m_Nickname = nicknames [m_NicknameId];
		}

		public void LinkTeam(Dictionary<string, Team> teams)
		{
			m_Team = teams [m_TeamId];
		}

		public void LinkBody(Dictionary<string, BodyType> bodies)
		{
			m_Body = bodies [m_BodyId];
			// Body returns the m_Body assigned on the line above, so the head resolves against the
			// new body.
			m_Head = Body.GetHead (m_HeadId);
		}

		public void LinkSkin(StockData stock)
		{
			m_Skin = stock.GetSkinVariant (m_SkinId);
		}

		public void LinkEquipment(StockData stock)
		{
			m_Equipment = m_EquipmentIds.Extract (id => stock.GetEquipmentVariant (id));
		}

		#endregion

	}
}

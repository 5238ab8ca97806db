#region Using Directives
using System.Collections.Generic;

using LanbeTia.Unity.Json;
#endregion // Using Directives

namespace LanbeTia.Unity.Mmaf
{
    /// <summary>
    /// Keeps track of belt progress for a discipline
    /// </summary>
    /// <example>
    /// {
    ///    "d": Int,
    ///    "b": Int,
    ///    "o": Int
    /// }
    /// </example>
    public class DisciplineState : ISerialisable, IDeserialisable
    {
        /// <summary>
        /// Salt appended to the legacy hash strings below.
        /// </summary>
        private const string DiscVal = "belts";

        #region Properties
        /// <summary>
        /// Discipline of Discipline State
        /// </summary>
        public Discipline Discipline
        {
            get;
            private set;
        }

        /// <summary>
        /// Belt earned within the discipline
        /// </summary>
        public DisciplineBelt Belt
        {
            get;
            private set;
        }

        /// <summary>
        /// Certification order
        /// </summary>
        public int Order
        {
            get;
            private set;
        }

        /// <summary>
        /// Exp within the current belt, capped at the rank's required exp
        /// </summary>
        public int Exp
        {
            get;
            private set;
        }

        /// <summary>
        /// Whether the exp has reached the rank's required exp
        /// </summary>
        public bool IsMax { get { return Exp == GetRank().ExpRequired; } }
        #endregion // Properties

        #region Constructor
        /// <summary>
        /// Default Deserialisation Constructor
        /// </summary>
        public DisciplineState()
        {
            Discipline = global::Discipline.None;
            Belt = DisciplineBelt.White;
            // -1 means no certification order has been set.
            Order = -1;
        }

        /// <summary>
        /// Constructs a discipline state
        /// </summary>
        /// <param name="discipline"></param>
        public DisciplineState(Discipline discipline)
            : this()
        {
            this.Discipline = discipline;
        }
        #endregion // Constructors

        #region Public Methods
        /// <summary>
        /// Sets the order the discipline was got within the other disciplines
        /// </summary>
        /// <param name="order"></param>
        public void SetOrder(int order)
        {
            Order = order;
        }

        /// <summary>
        /// Sets the belt level the fighter has gotten within the discipline
        /// </summary>
        /// <param name="belt"></param>
        /// <returns></returns>
        public bool SetBelt(DisciplineBelt belt)
        {
            // Belts only go up; returns false for an equal or lower belt so callers can tell
            // whether anything changed. A higher belt starts its exp from zero.
            if (Belt < belt)
            {
                Exp = 0;
                Belt = belt;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Adds exp, kept between 0 and the rank's required exp
        /// </summary>
        /// <param name="exp"></param>
        public void AddExp(int exp)
        {
            Exp = (Exp + exp).Clamp(0, GetRank().ExpRequired);
        }

        private TrainingRank GetRank()
        {
            return Data.Instance.Training.GetDiscipline(Discipline).GetRank(Belt);
        }
        #endregion // Public Methods

        #region ISerialisable Implementation
        /// <summary>
        /// Serialises the state
        /// </summary>
        /// <returns></returns>
        public JsonObject Serialise()
        {
            Dictionary<string, JsonObject> obj = new Dictionary<string, JsonObject>();
            // Enums are saved as ints, so reordering Discipline or DisciplineBelt values changes
            // what existing saves mean.
            obj.Add("d", ((int)Discipline).ToJson());
            obj.Add("b", ((int)Belt).ToJson());
            obj.Add("o", Order.ToJson());
            obj.Add("x", Exp.ToJson());

            return obj.ToJson();
        }
        #endregion // ISerialisable Implementation
        
        #region IDeserialisable Implementation
        /// <summary>
        /// Deserialises data
        /// </summary>
        /// <param name="json"></param>
        public void Deserialise(JsonObject json)
        {
            json.Try("d", obj => Discipline = (Discipline)obj.Int, "discipline");
            json.Try("b", obj => Belt = (DisciplineBelt)obj.Int, "belt");
            json.Try("o", obj => Order = obj.Int, "order");
            json.Try("x", obj => Exp = obj.Int, "exp");
        }
        #endregion // IDeserialisable Implementation

        #region Utilities
        /// <summary>
        /// Gets legacy hash
        /// </summary>
        /// <returns></returns>
        public string GetCurrentHash()
        {
            // Uses enum names, so renaming an enum member breaks matching against stored hashes.
            return Discipline.ToString()
                + Belt.ToString()
                + Order.ToString()
                + DiscVal;
        }

        /// <summary>
        /// Gets legacy hash
        /// </summary>
        /// <returns></returns>
        public string GetVersionTwoHash(JsonObject json)
        {
            int exp = 0;
            // Missing "exp" counts as 0, e.g. Order 2 gives name + belt + "0" + "2" + salt.
            json.Try("exp", obj => exp = obj.Int);

            return Discipline.ToString()
                + Belt.ToString()
                + exp.ToString()
                + Order.ToString()
                + DiscVal;
        }
        #endregion // Utilities
    }
}

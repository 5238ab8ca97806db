/*
 * Equipment test rig using the ItemEquipper found under the child named Man. Start disables the
 * component until the asset database has initialised, so Update only reads stock data once it is
 * loaded. The number and letter keys each build a fresh CustomiseState from a body, one of its
 * heads, an optional belt colour and skin, and equipment variants looked up by id. A and Z load
 * override m1 or m2 on the child combat controller and perform a move once it is ready.
 */
using UnityEngine;
using LanbeTia.Unity.Mmaf;

public class NewEquipTest : MonoBehaviour {
	private ItemEquipper m_Equipper;

	private void Awake() {
		// A and Z assume this finds an equipper with a CombatFighterController somewhere below it.
		m_Equipper = transform.FindComponent<ItemEquipper>("Man");
	}

	private void Start() {
		Debug.Log(Data.Instance.Stock);
		// Disabling stops Update from running, and the database callback turns it back on.
		enabled = false;
		Assets.InitialiseDatabase(() => {
			enabled = true;
		});
	}

	private void Update() {
		if (Input.GetKeyDown(KeyCode.Space)) {
			// Each press builds a new state; nothing is kept between presses.
			var state = new CustomiseState();
			state.Body = Data.Instance.Stock.Bodies.FindById("bd3");
			// Index 5 needs the body to have at least six heads; the other keys use index 0 or 1.
			state.Head = state.Body.Heads[5];
			state.SetBeltColour(DisciplineBelt.Purple);
			state.SetSkin(Data.Instance.Stock.GetSkinVariant("skp12"));
			state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp74"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp525"));
		}

        if (Input.GetKeyDown(KeyCode.Alpha1)) {
            var state = new CustomiseState();
            state.Body = Data.Instance.Stock.Bodies.FindById("bd1");
            state.Head = state.Body.Heads[0];
            state.SetBeltColour(DisciplineBelt.Purple);
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp80"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp150"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp194"));
        }

        if (Input.GetKeyDown(KeyCode.Alpha2)) {
            var state = new CustomiseState();
            state.Body = Data.Instance.Stock.Bodies.FindById("bd1");
            state.Head = state.Body.Heads[0];
            state.SetBeltColour(DisciplineBelt.Purple);
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp264"));
        }

        if (Input.GetKeyDown(KeyCode.Alpha3)) {
            var state = new CustomiseState();
            state.Body = Data.Instance.Stock.Bodies.FindById("bd1");
            state.Head = state.Body.Heads[0];
            state.SetBeltColour(DisciplineBelt.Purple);
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp151"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp313"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp320"));
        }

		// This set uses body bd2 and sets no belt colour.
		if (Input.GetKeyDown(KeyCode.W)) {
			var state = new CustomiseState();
			state.Body = Data.Instance.Stock.Bodies.FindById("bd2");
			state.Head = state.Body.Heads[0];
			state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp6"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp16"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp26"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp66"));
		}

        if (Input.GetKeyDown(KeyCode.E)) {
            var state = new CustomiseState();
            state.Body = Data.Instance.Stock.Bodies.FindById("bd3");
            state.Head = state.Body.Heads[1];
            state.SetBeltColour(DisciplineBelt.Purple);
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp1"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp6"));
            state.EquipItem(Data.Instance.Stock.GetEquipmentVariant("eqp31"));
        }

        if (Input.GetKeyDown(KeyCode.Q)) {
            
        }

        if (Input.GetKeyDown(KeyCode.A)) {
            var controller = m_Equipper.transform.GetComponentInChildren<CombatFighterController>();
            // The move is performed from the callback, so it only runs after the override has
            // loaded.
            controller.LoadOverride("m1", () => {
                controller.PerformMove(1, 1);
            });
        }

        if (Input.GetKeyDown(KeyCode.Z)) {
            var controller = m_Equipper.transform.GetComponentInChildren<CombatFighterController>();
            controller.LoadOverride("m2", () => {
                controller.PerformMove(2, 1);
            });
        }
	}
}

/*
 * Counts repair progress in health while Repair(true) is in effect, adding frame time each Update,
 * and invokes onRepaired once, when health first reaches repairTime; Repair(false) pauses without
 * resetting progress.
 */
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Simple button holder for broken button system
/// </summary>
public class BrokenButton : MonoBehaviour {
    [SerializeField] private float repairTime = 3f;
    [SerializeField] private float health;
    [SerializeField] private UnityEvent onRepaired;

    private bool isBeingRepaired;

    private void Update() {
        if (isBeingRepaired && this.health < repairTime) {
            this.health += Time.deltaTime;
            if (this.health >= repairTime) {
                this.onRepaired.Invoke();
            }
        }
    }

    public void Repair(bool getsRepaired) {
        this.isBeingRepaired = getsRepaired;
    }
}

/*
 * Swaps the motor and steam settings for upgraded ones while the module is active, and restores
 * the values read in Start when it is deactivated. The two wheels are switched between their
 * upgraded and normal look at the same time. Start captures the settings in effect before it
 * applies the upgrade, and those captured values are what OnDeactivate writes back.
 */
using UnityEngine;

namespace Alvitec.FarLoneSails
{
    public sealed class VehicleMotorUpgrade : VehicleModule
    {
        [Header("Settings")]
        [SerializeField]
        private VehicleMotorSetting motorSetting;
        [SerializeField]
        private VehicleMotorSteamSetting motorSteamSetting;

        [Header("References")]
        [SerializeField]
        private VehicleMotor motor;
        [SerializeField]
        private VehicleWheel leftWheel;
        [SerializeField]
        private VehicleWheel rightWheel;

        /// <summary>
        /// Guards OnDeactivate so the saved settings and normal wheels are restored only after an
        /// upgrade was applied; a second deactivation does nothing.
        /// </summary>
        private bool upgradeApplied = false;
        private VehicleMotorSetting motorSettingStart;
        private VehicleMotorSteamSetting motorSteamSettingStart;

        private void Start()
        {
            // Read before the OnActivate call below, so the stored values are the motor's own
            // settings rather than the upgrade.
            motorSettingStart = motor.GetSetting();
            motorSteamSettingStart = motor.GetSteam().GetSetting();
            if (!IsDeactivatedOnStart())
            {
                OnActivate();
            }
        }

        public override void OnActivate()
        {
            motor.SetSetting(motorSetting);
            motor.GetSteam().SetSetting(motorSteamSetting);
            upgradeApplied = true;
            ShowWheelUpgrade();
        }

        public override void OnDeactivate()
        {
            if (upgradeApplied)
            {
                motor.SetSetting(motorSettingStart);
                motor.GetSteam().SetSetting(motorSteamSettingStart);
                upgradeApplied = false;
                ShowWheelNormal();
            }
        }

        public void HideWheels(bool state)
        {
            leftWheel.HideMeshes(state);
            rightWheel.HideMeshes(state);
        }

        public void ShowWheelUpgrade()
        {
            leftWheel.SetUpgrade();
            rightWheel.SetUpgrade();
        }

        public void ShowWheelNormal()
        {
            leftWheel.SetNormal();
            rightWheel.SetNormal();
        }

        /// <summary>
        /// Returns the upgrade values whether or not they are currently applied to the motor.
        /// </summary>
        public VehicleMotorSetting GetSettings()
        {
            return motorSetting;
        }
    }
}

/*
 * Collects gameplay analytics and sends them through a GoogleAnalyticsV4 tracker. It sends screen
 * views when a section is reached, one-off events for the first vehicle entry and the first motor
 * use, and a timed event for sail installation. It also sends values from vehicle callbacks, and
 * button click counts that build up in memory until DispatchAll or StopSession sends them.
 * StartSession hooks the vehicle listeners before starting the tracker, and StopSession flushes
 * the counts before stopping and disposing it. Recording methods and vehicle callbacks return
 * early while currentlyDisabled is set.
 */
using UnityEngine;

using System.Collections.Generic;

using Alvitec.EventSystem;



namespace Alvitec.FarLoneSails
{
    public sealed class AnalyticManager : MonoBehaviour
    {
        [SerializeField]
        bool debug = false;
        [SerializeField]
        GoogleAnalyticsV4 gaV4;
        [SerializeField]
        bool runInEditor = false;



        /// <summary>
        /// Click totals keyed by button name. Entries are only ever incremented here, never
        /// cleared, so each DispatchAll sends the running totals rather than the clicks since the
        /// last send.
        /// </summary>
        Dictionary<string, int> buttonHits = new Dictionary<string, int>();

        /// <summary>
        /// One builder of each kind is reused for every hit, and each event send sets category,
        /// action, label and value on it first.
        /// </summary>
        EventHitBuilder eventBuilder = new EventHitBuilder();
        AppViewHitBuilder viewBuilder = new AppViewHitBuilder();



        /// <summary>
        /// Guard read by the recording methods, the listener add/remove methods and the vehicle
        /// callbacks; while it is true they do nothing.
        /// </summary>
        bool currentlyDisabled = true;



        #region events

        /// <summary>
        /// Latches and timestamps that make the first-entry and first-motor events fire once per
        /// component lifetime; firstEnterTime is the baseline for the motor delay.
        /// </summary>
        bool firstEnter = false;
        float firstEnterTime = 0;
        bool firstMotorForce = false;
        float firstMotorTime = 0;

        #endregion


        /// <summary>
        /// Time.time at ArrivedCrane. SailInstalled measures from it, or from 0 if ArrivedCrane
        /// never ran.
        /// </summary>
        float arrivedCraneTime = 0;



        public string GetVersion()
        {
            return gaV4.bundleVersion;
        }


        /// <summary>
        /// Listeners are attached before the tracker starts; if the vehicle is missing or not
        /// ready, none are attached and this method does not retry.
        /// </summary>
        public void StartSession()
        {
            AddVehicleListeners();

            gaV4.StartSession();

            if (debug)
                UnityEngine.Debug.Log("AnalyticsManager: session started");
        }


        /// <summary>
        /// The button counts are flushed first because the tracker is stopped and disposed right
        /// after.
        /// </summary>
        public void StopSession()
        {
            DispatchAll();

            gaV4.StopSession();
            gaV4.Dispose();

            if (debug)
                UnityEngine.Debug.Log("AnalyticsManager: session stopped");
        }


        public void DispatchAll()
        {
            LogButtonHits();
        }


        /// <summary>
        /// Reports the name as a screen view, reusing viewBuilder.
        /// </summary>
        public void OnReachedSection(string name)
        {
            if (currentlyDisabled)
                return;

            viewBuilder.SetScreenName(name);

            gaV4.LogScreen(viewBuilder);

            if (debug)
                UnityEngine.Debug.Log("AnalyticsManager: ReachedSection:" + name);
        }


        /// <summary>
        /// Only counts locally; nothing is sent until LogButtonHits runs. Example: two hits on
        /// "sail" leave sail=2, later sent with action "sailButtonCount" and value 2.
        /// </summary>
        public void OnButtonHit(string button)
        {
            if (currentlyDisabled)
                return;

            if (!buttonHits.ContainsKey(button))
                buttonHits.Add(button, 1);
            else
                buttonHits[button] += 1;
        }


        /// <summary>
        /// Subscribes the cover, motor force, no-energy and steam callbacks, but only when
        /// API.Vehicle exists and reports ready.
        /// </summary>
        public void AddVehicleListeners()
        {
            if (currentlyDisabled)
                return;

            if (API.Vehicle != null && API.Vehicle.IsReady())
            {
                API.Vehicle.onVehicleSetFrontCover += OnVehicleCover;
                API.Vehicle.modules.motor.GetButtonEngine().AddOnMotorForceListener(OnMotorForce);
                API.Vehicle.modules.motor.GetEnergy().AddOnNoEnergyListener(OnMotorHasNoEnergy);
                API.Vehicle.modules.motor.GetSteam().AddOnSteamPushListener(OnSteamPush);
            }
        }


        /// <summary>
        /// Removes the same four callbacks. It checks only for a null vehicle, not IsReady, and
        /// runs from both OnDisable and OnDestroy.
        /// </summary>
        public void RemoveVehicleListeners()
        {
            if (currentlyDisabled)
                return;

            if (API.Vehicle == null)
                return;

            API.Vehicle.onVehicleSetFrontCover -= OnVehicleCover;
            API.Vehicle.modules.motor.GetButtonEngine().RemoveOnMotorForceListener(OnMotorForce);
            API.Vehicle.modules.motor.GetEnergy().RemoveOnNoEnergyListener(OnMotorHasNoEnergy);
            API.Vehicle.modules.motor.GetSteam().RemoveOnSteamPushListener(OnSteamPush);
        }


        public void ArrivedCrane()
        {
            if (currentlyDisabled)
                return;

            arrivedCraneTime = Time.time;

            if (debug)
                UnityEngine.Debug.Log("AnalyticsManager: ArrivedCrane");
        }


        public void SailInstalled()
        {
            if (currentlyDisabled)
                return;

            // The value is truncated whole seconds: arriving at 12.4 s and installing at 47.9 s
            // sends (long)35.5 = 35.
            eventBuilder
            .SetEventCategory("crane")
            .SetEventAction("sailInstalled")
            .SetEventLabel("time it took to install the sail module")
            .SetEventValue((long)(Time.time - arrivedCraneTime));
            gaV4.LogEvent(eventBuilder);
        }



        void OnDisable()
        {
            RemoveVehicleListeners();
        }


        void OnDestroy()
        {
            RemoveVehicleListeners();
        }


        /// <summary>
        /// In the editor the tracker's dryRun flag is set unless runInEditor is ticked.
        /// </summary>
        void Awake()
        {
            if (Application.isEditor && !runInEditor)
                gaV4.dryRun = true;
        }


        #region vehicle events

        /// <summary>
        /// A cover state of false counts as entering the vehicle. The event value is Time.time in
        /// whole seconds at that moment, and the latch makes it fire once.
        /// </summary>
        void OnVehicleCover(bool state)
        {
            if (currentlyDisabled)
                return;

            if (!state && !firstEnter)
            {
                firstEnter = true;

                if (debug)
                    UnityEngine.Debug.Log("AnalyticsManager: entered vehicle first time!");

                firstEnterTime = Time.time;

                eventBuilder
                .SetEventCategory("vehicle")
                .SetEventAction("onEnterFirst")
                .SetEventLabel("the time the character enters the vehicle the first time")
                .SetEventValue((long)firstEnterTime);
                gaV4.LogEvent(eventBuilder);
            }
        }


        /// <summary>
        /// Sends the whole seconds between first entry and first motor force, once. If the motor
        /// fires before any entry, firstEnterTime is still 0 and the value is the absolute time.
        /// </summary>
        void OnMotorForce()
        {
            if (currentlyDisabled)
                return;

            if (!firstMotorForce)
            {
                firstMotorForce = true;

                if (debug)
                    UnityEngine.Debug.Log("AnalyticsManager: triggered motor button first time!");

                firstMotorTime = Time.time;

                eventBuilder
                .SetEventCategory("vehicle")
                .SetEventAction("onFirstMotorForce")
                .SetEventLabel("the time it tooks to trigger the motor button since entered in vehicle")
                .SetEventValue((long)(firstMotorTime - firstEnterTime));
                gaV4.LogEvent(eventBuilder);
            }
        }


        /// <summary>
        /// Only the true state is reported. The value is the vehicle front's world X truncated
        /// toward zero, e.g. 153.8 becomes 153 and -2.7 becomes -2.
        /// </summary>
        void OnMotorHasNoEnergy(bool state)
        {
            if (currentlyDisabled)
                return;

            if (state)
            {
                if (debug)
                    UnityEngine.Debug.Log("AnalyticsManager: no energy left at: " + API.Vehicle.GetFront().transform.position.x);

                eventBuilder
                .SetEventCategory("vehicle")
                .SetEventAction("onNoEnergy")
                .SetEventLabel("the place in X cords where the vehicle ended up without energy")
                .SetEventValue((long)API.Vehicle.GetFront().transform.position.x);
                gaV4.LogEvent(eventBuilder);
            }
        }


        /// <summary>
        /// Sent on every steam push with the force truncated to a long, so forces below 1 report 0.
        /// </summary>
        void OnSteamPush(float force)
        {
            if (currentlyDisabled)
                return;

            if (debug)
                UnityEngine.Debug.Log("AnalyticsManager: steam button pressed, force: " + force);

            eventBuilder
            .SetEventCategory("vehicle")
            .SetEventAction("onSteam")
            .SetEventLabel("the force the steam button released")
            .SetEventValue((long)force);
            gaV4.LogEvent(eventBuilder);
        }

        #endregion



        /// <summary>
        /// Sends one event per button with its total count, using the key plus "ButtonCount" as the
        /// action, in dictionary enumeration order.
        /// </summary>
        void LogButtonHits()
        {
            if (currentlyDisabled)
                return;

            foreach (var button in buttonHits)
            {
                eventBuilder
                .SetEventCategory("vehicle")
                .SetEventAction(button.Key + "ButtonCount")
                .SetEventLabel("amount of button click")
                .SetEventValue(button.Value);
                gaV4.LogEvent(eventBuilder);

                if (debug)
                    UnityEngine.Debug.Log("AnalyticsManager: " + button.Key + "ButtonCount:" + button.Value);
            }
        }
    }
}

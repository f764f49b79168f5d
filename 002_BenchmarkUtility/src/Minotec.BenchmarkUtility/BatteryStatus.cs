using System;
using System.Windows.Forms; // needed for Power API


namespace Minotec.BenchmarkUtility
{
	/// <summary>
	/// Provides access to the machine's battery status.
	/// </summary>
	public class BatteryStatus : IBatteryStatus
	{
		/// <summary>
		/// Creates a new <code>BatteryStatus</code> object.
		/// </summary>
		public BatteryStatus()
		{
            Update();
		}

        public bool Update()
        {
            bool readable = false;

            PowerStatus powerStatus = SystemInformation.PowerStatus;

            // Updates the battery information
            readable = (powerStatus.BatteryChargeStatus != BatteryChargeStatus.NoSystemBattery             &&
                        powerStatus.BatteryChargeStatus != BatteryChargeStatus.Unknown                    &&
                        powerStatus.PowerLineStatus     != PowerLineStatus.Unknown);

            Readable                   = readable;
            // Only running off mains counts as discharging; an unreadable status never does.
            Discharging                = readable && (powerStatus.PowerLineStatus == PowerLineStatus.Offline);
            // BatteryLifePercent is a 0-1 fraction, so 0.87 becomes 87.
            EstimatedRealChargeRemaining = powerStatus.BatteryLifePercent * 100;
            EstimatedIntChargeRemaining  = (int)EstimatedRealChargeRemaining;

            // BatteryLifeRemaining is in seconds, or -1 when unknown: 5400 gives 90 minutes.
            if (powerStatus.BatteryLifeRemaining >= 0)
                EstimatedMinutesRemaining = powerStatus.BatteryLifeRemaining / 60;
            else
                EstimatedMinutesRemaining = -1;

            return readable;
        }

        /// <summary>
        /// Returns whether or not the battery status can be read.
        /// </summary>
        public bool Readable
        {
            get;
            private set;
        }

        /// <summary>
        /// Determines if the battery is discharging.
        /// </summary>
        public bool Discharging
        {
            get;
            private set;
        }

        /// <summary>
        /// The current battery level, as a real number between 0 and 100.
        /// </summary>
        public float EstimatedRealChargeRemaining
        {
            get;
            private set;
        }

        /// <summary>
        /// The current battery level, as a percentage.
        /// </summary>
        public int EstimatedIntChargeRemaining
        {
            get;
            private set;
        }

        /// <summary>
        /// The estimated number of minutes the battery will last, or -1 if unknown.
        /// </summary>
        public int EstimatedMinutesRemaining
        {
            get;
            private set;
        }
	}


    /// <summary>
    /// Used in place of the BatteryStatus class to simulate battery status on a desktop.
    /// </summary>
    public class SimulatedBatteryStatus : IBatteryStatus
    {
        float     m_InitialCharge         = 1.0F;
        DateTime  m_ChargeSetTime         = DateTime.Now;
        float     m_ChargeSpentPerMinute  = 0.01F;

        /// <summary>
        /// Defaults to a full battery and a charge spent of 1/100 per minute.
        /// </summary>
        public SimulatedBatteryStatus()
        {
            Update();
        }


        /// <summary>
        /// Accepts battery power and drain as whole numbers.
        /// </summary>
        public SimulatedBatteryStatus(int initialCharge, int chargeSpentPerMinute)
            : this(initialCharge / 100F, chargeSpentPerMinute / 100F)
        {
        }


        /// <summary>
        /// Accepts battery power and drain as decimal fractions.
        /// </summary> 
        public SimulatedBatteryStatus(float initialCharge, float chargeSpentPerMinute)
        {
            m_InitialCharge = initialCharge;
            m_ChargeSpentPerMinute = chargeSpentPerMinute;
            Update();
        }


        /// <summary>
        /// Updates the battery status. Call this before reading any battery status properties.
        /// </summary>
        /// <returns>Always returns true.</returns>
        public bool Update()
        {
            // Charge falls linearly from m_InitialCharge since m_ChargeSetTime and is clamped to
            // 0-1. From 1.0 at 0.01 per minute, after 30 minutes the charge is 70 with 70 minutes
            // left.
            float minutesElapsed = (float)DateTime.Now.Subtract(m_ChargeSetTime).TotalMinutes;
            float chargeRemaining = Math.Max(0, Math.Min(m_InitialCharge - minutesElapsed * m_ChargeSpentPerMinute, 1.0F));
            EstimatedRealChargeRemaining = 100 * chargeRemaining;
            EstimatedIntChargeRemaining  = (int)(100 * chargeRemaining);
            // A drain of zero or less never empties the battery, so minutes remaining is -1 and it
            // is not discharging.
            EstimatedMinutesRemaining    = m_ChargeSpentPerMinute > 0.0F ? (int)(chargeRemaining / m_ChargeSpentPerMinute) : -1;
            Discharging = m_ChargeSpentPerMinute > 0.0F;
            return true; // Always readable
        }


        /// <summary>
        /// Sets the battery charge back to a given level.
        /// </summary>
        /// <param name="to">Level to be set to, specified as a decimal fraction.</param>
        public void SetCharge(float to)
        {
            m_InitialCharge = to;
            m_ChargeSetTime = DateTime.Now;
            Update();
        }


        /// <summary>
        /// Sets the battery charge as a whole number. Will later be divided by 100.
        /// e.g. 50 will be set to 0.5, 87 will be set to 0.87.
        /// </summary>
        /// <param name="to">The level to be set to, specified as a whole number between 0 and 100.</param>
        public void SetCharge(int to)
        {
            SetCharge(to / 100.0F);
        }


        /// <summary>
        /// Sets the amount of charge to drain per minute.
        /// </summary>
        /// <param name="to">The amount of charge to drain, with 100 being fully charged.</param>
        public void SetChargeSpentPerMinute(int to)
        {
            SetChargeSpentPerMinute(to / 100F);
        }


        /// <summary>
        /// Sets the amount of charge to drain per minute.
        /// </summary>
        /// <param name="to">The amount of charge to drain, with 1 being fully charged.</param>
        public void SetChargeSpentPerMinute(float to)
        {
            // Rebases the current charge to now so the new rate applies only from this moment.
            // Without it the new rate would be applied to the time already elapsed. From 0.7 with
            // a new rate of 0.02, ten minutes later the charge is 0.5.
            Update(); // Syncs up information
            m_InitialCharge = EstimatedRealChargeRemaining / 100;
            m_ChargeSetTime = DateTime.Now;
            m_ChargeSpentPerMinute = to;
            Update(); // Everything is set to the same, assuming a constant drain of the new value
        }


        // Can always read simulated batteries
        public bool Readable
        {
            get { return true; }
        }


        public bool Discharging
        {
            get;
            private set;
        }


        public float EstimatedRealChargeRemaining
        {
            get;
            private set;
        }


        public int EstimatedIntChargeRemaining
        {
            get;
            private set;
        }


        public int EstimatedMinutesRemaining
        {
            get;
            private set;
        }


        public int EstimatedRunTime
        {
            get;
            private set;
        }
    }
}

/*
 * Wraps the NI-DAQmx C library in nicaiu.dll for managed code, along with the integer constants
 * its configuration parameters take. A caller creates a task to get a handle, adds analog, digital
 * or counter channels, configures timing and triggers, starts the task, reads or writes samples,
 * then stops and clears it. Every call after creation passes that same handle. Each function
 * returns the library's status code, where zero means success, negative an error and positive a
 * warning.
 */
using System;
using System.Runtime.InteropServices;

namespace NIDAQmx
{
	/// <summary>
	/// Holds no instance state: constants are implicitly static and every other member is static,
	/// so it is used without creating an instance.
	/// </summary>
	internal class clsNIDAQmx
	{
		#region Member Variables

        private const int DAQmx_Val_OnBrdMemMoreThanHalfFull = 10237; // onboard memory more than half full
        private const int DAQmx_Val_OnBrdMemNotEmpty = 10241; // onboard memory not empty
        private const int DAQmx_Val_Diff = 10106; /* in Differential mode */
        private const int DAQmx_Val_RSE = 10083; /* in Referenced Single-Ended mode */
        private const int DAQmx_Val_Volts = 10348; /* Volts */
        private const int DAQmx_Val_Rising = 10280; /* Rising */
        private const int DAQmx_Val_ContSamps = 10123;  /* Continuous Samples */
        private const int DAQmx_Val_FiniteSamps = 10178;  /* Finite Samples */
        /// <summary>
        /// Samples are interleaved by scan, so with two channels the array runs ch0, ch1, ch0, ch1.
        /// </summary>
        private const int DAQmx_Val_GroupByScanNumber = 1;   /* Group by Scan Number */
        private const int DAQmx_Val_Amps = 10342; // amps
        private const int DAQmx_Val_Internal = 10200; // internal
        private const int DAQmx_Val_External = 10167; // external
        private const int DAQmx_Val_ChanPerLine = 0; // one channel per line
        private const int DAQmx_Val_HWTimedSinglePoint = 12522; // HW Timed Single Point
        private const int DAQmx_Val_ChangeDetectionEvent = 12511; // change detection event times
        private const int DAQmx_Val_CountUp = 10128; //  Count up
        private const int DAQmx_Val_CounterOutputEvent = 12494; // counter output event times
        private const int DAQmx_Val_Acquired_Into_Buffer = 1; // Samples acquired since previous signal are in buffer.
        private const int DAQmx_Val_EnteringWin = 10163; // entering window
        private const int DAQmx_Val_LeavingWin = 10208; // leaving window
        private const int DAQmx_Val_ReferenceTrigger = 12490; // reference trigger
        private const int DAQmx_Val_ChanForAllLines = 1; // Channel For All Lines
        /// <summary>
        /// All samples of one channel are contiguous, so reading 100 samples from two channels puts
        /// channel 0 in elements 0 to 99 and channel 1 in 100 to 199.
        /// </summary>
        private const int DAQmx_Val_GroupByChannel = 0; // Group by Channel
        /// <summary>
        /// Same value as DAQmx_Val_Rising, so either can be passed where an edge or a slope is
        /// expected.
        /// </summary>
        private const int DAQmx_Val_RisingSlope = 10280; // rising slope
        private const int DAQmx_Val_FallingSlope = 10171; // falling slope
        /// <summary>
        /// Passed as terminalConfig to let the device choose its default input configuration.
        /// </summary>
        private const int DAQmx_Val_Cfg_Default = -1; // DAQmx_Val_Cfg_Default
        private const int DAQmx_Val_StartTrigger = 12491; // start trigger
        private const int DAQmx_Val_DoNotInvertPolarity = 0; // do not invert polarity
        private const int DAQmx_Val_InvertPolarity = 1; // invert polarity

		#endregion

		/// <summary>
		/// The handle returned through taskHandle is what every later task call takes, and it stays
		/// valid until DAQmxClearTask.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateTask(string taskName, out IntPtr taskHandle);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateAIVoltageChan(IntPtr taskHandle, string physicalChannel, string nameToAssignToChannel, int terminalConfig, double minVal, double maxVal, int units, string customScaleName);

		/// <summary>
		/// rate is samples per second per channel. With FiniteSamps, sampsPerChan is the number
		/// acquired; with ContSamps it sizes the buffer.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCfgSampClkTiming(IntPtr taskHandle, string source, double rate, int activeEdge, int sampleMode, UInt64 sampsPerChan);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxStartTask(IntPtr taskHandle);

		/// <summary>
		/// numSampsPerChan counts per channel, while arraySizeInSamps counts the whole readArray,
		/// so it must be at least samples times channels. fillMode takes DAQmx_Val_GroupByChannel
		/// or DAQmx_Val_GroupByScanNumber. The count actually read comes back through
		/// sampsPerChanRead and can be lower than requested when the timeout elapses.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxReadAnalogF64(IntPtr taskHandle, Int32 numSampsPerChan, double timeout, Int32 fillMode, double[] readArray, UInt32 arraySizeInSamps, out IntPtr sampsPerChanRead, IntPtr reserved);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxStopTask(IntPtr taskHandle);

		/// <summary>
		/// Releases the task and its resources, so the handle must not be used afterwards.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxClearTask(IntPtr taskHandle);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateAICurrentChan(IntPtr taskHandle, string physicalChannel, string nameToAssignToChannel, int terminalConfig, double minVal, double maxVal, int units, int shuntResistorLoc, double extShuntResistorVal, string customScaleName);

		/// <summary>
		/// A nonzero autoStart starts the task if it is not already running. writeArray holds
		/// numSampsPerChan times channels values, ordered by dataLayout.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxWriteAnalogF64(IntPtr taskHandle, Int32 numSampsPerChan, Int32 autoStart, double timeout, Int32 dataLayout, double[] writeArray, out IntPtr sampsPerChanWritten, IntPtr reserved);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateAOVoltageChan(IntPtr taskHandle, string physicalChannel, string nameToAssignToChannel, double minVal, double maxVal, int units, string customScaleName);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxIsTaskDone(IntPtr taskHandle, out IntPtr isTaskDone);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxSetAIDataXferReqCond(IntPtr taskHandle, string channel, Int32 data);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateDIChan(IntPtr taskHandle, string lines, string nameToAssignToLines, int lineGrouping);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCfgChangeDetectionTiming(IntPtr taskHandle, string risingEdgeChan, string fallingEdgeChan, int sampleMode, UInt64 sampsPerChan);

		/// <summary>
		/// The delegate must stay referenced from managed code for as long as the event is
		/// registered. The native side keeps only a function pointer, so a collected delegate would
		/// leave it calling freed memory.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxRegisterSignalEvent(IntPtr taskHandle, Int32 signalID, UInt32 options, DAQmxSignalEventCallbackPtr callbackFunction, IntPtr callbackData);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxRegisterEveryNSamplesEvent(IntPtr taskHandle, int everyNsamplesEventType, UInt32 nSamples, UInt32 options, DAQmxEveryNSamplesEventCallbackPtr callbackFunction, IntPtr callbackData);

		/// <summary>
		/// With one channel per line, each line takes one byte in readArray, so arraySizeInBytes
		/// counts bytes rather than samples. numBytesPerSamp reports how many bytes one sample
		/// uses.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxReadDigitalLines(IntPtr taskHandle, Int32 numSampsPerChan, double timeout, Int32 fillMode, byte[] readArray, UInt32 arraySizeInBytes, out IntPtr sampsPerChanRead, out IntPtr numBytesPerSamp, IntPtr reserved);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateCICountEdgesChan(IntPtr taskHandle, string counter, string nameToAssignToChannel, int edge, uint initialCount, int countDirection);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxReadCounterScalarU32(IntPtr taskHandle, double timeout, out IntPtr value, IntPtr reserved);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCfgAnlgWindowRefTrig(IntPtr taskHandle, string triggerSource, int triggerWhen, double windowTop, double windowBottom, UInt32 pretriggerSamples);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxExportSignal(IntPtr taskHandle, Int32 signalID, string outputTerminal);
		
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCreateDOChan(IntPtr taskHandle, string lines, string nameToAssignToLines, int lineGrouping);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxWriteDigitalLines(IntPtr taskHandle, int numSampsPerChan, int autoStart, double timeout, int dataLayout, byte[] writeArray, out IntPtr sampsPerChanWritten, IntPtr reserved);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCfgAnlgEdgeStartTrig(IntPtr taskHandle, string triggerSource, int triggerSlope, double triggerLevel);

		/// <summary>
		/// Routes terminals at device level with no task handle. The route stays until
		/// DAQmxDisconnectTerms is called with the same pair. signalModifiers takes
		/// DAQmx_Val_DoNotInvertPolarity or DAQmx_Val_InvertPolarity.
		/// </summary>
		[DllImport("nicaiu.dll")]
		public static extern int DAQmxConnectTerms(string sourceTerminal, string destinationTerminal, int signalModifiers);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxDisconnectTerms(string sourceTerminal, string destinationTerminal);

		[DllImport("nicaiu.dll")]
		public static extern int DAQmxCfgAnlgEdgeRefTrig(IntPtr taskHandle, string triggerSource, int triggerSlope, double triggerLevel, UInt32 pretriggerSamples);
		
		/// <summary>
		/// callbackData is the pointer given at registration, handed back unchanged to each call.
		/// </summary>
		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DAQmxSignalEventCallbackPtr(IntPtr taskHandle, Int32 signalID, IntPtr callbackData);

		[UnmanagedFunctionPointer(CallingConvention.Cdecl)]
		public delegate int DAQmxEveryNSamplesEventCallbackPtr(IntPtr taskHandle, Int32 everyNsamplesEventType, UInt32 nSamples, IntPtr callbackData);
	}
}

/*
 * Measures how loud each captured window is and turns that into a gain. It then scales the window,
 * optionally low-passes and decimates it, and writes it out as little-endian 16-bit bytes. Process
 * calls Analyze, which runs the samples through the EqLoudness and HP_150 filters for the sample
 * rate, keeps a ring of per-window mean squares and reads a high percentile of it as the level.
 * Filter histories live in fields, and the caller's first Ofs samples must hold the previous
 * window's tail, so windows must arrive in order through one instance. The thresholds and counters
 * are static and shared by every instance.
 */
using System;
using System.Diagnostics;

class GainControl
{
	const double dBWindow = 0.75;
	const double db2log = 0.11512925464970228;
	const double FreqReduction = 0.03;

	/// <summary>
	/// Ring of the mean squares of the last MSQueue.Length windows, written at QIdx; SortedQ is a
	/// sorted copy rebuilt for each window.
	/// </summary>
	double[] MSQueue;
	int QIdx;
	double[] SortedQ;
	int Q95Idx;

	double[] YuleCoefs;
	double[] HPCoefs;
	double[] YuleTmp;
	/// <summary>
	/// Input and output history of the HP_150 filter, carried from one window to the next.
	/// </summary>
	double GA_O_1 = 0;
	double GA_O_2 = 0;
	double GA_I_1 = 0;
	double GA_I_2 = 0;

	internal bool AutoGain = true;

	internal static double CutOff_dB;
	internal static double LowGain_dB;
	internal static double TgtGain_dB;

	/// <summary>
	/// Fixed-point step, at 1024 per input sample, between kept samples when decimating; used only
	/// when DoLP is set.
	/// </summary>
	int InInc;

	bool DoLP;

	double[] LP;

	/// <summary>
	/// Gain applied to the previous window, 0 after a squelch, blended into the next window's gain.
	/// </summary>
	double PrevGain = 0;

	/// <summary>
	/// Squelched counts windows dropped by Process; LowCount and HiCount add up the amount above 1
	/// chosen by each branch, before blending and capping.
	/// </summary>
	internal static int Squelched = 0;
	internal static double LowCount = 0;
	internal static double HiCount = 0;

	/// <summary>
	/// State of the low-pass filter in Process, kept across calls.
	/// </summary>
	double DS_O_1 = 0;
	double DS_O_2 = 0;
	double DS_O_3 = 0;
	double DS_O_4 = 0;
	double DS_I_1 = 0;
	double DS_I_2 = 0;
	double DS_I_3 = 0;
	double DS_I_4 = 0;

	internal GainControl(int SampleRate, int NumSamplesPerWindow)
	{
		// At 48000 Hz this is 1024*3*0.97 = 2979.84, truncated to 2979, so about one input sample
		// in 2.91 is kept.
		InInc = (int)(1024 * SampleRate * 0.97 / 16000);
		DoLP = true; //will pass through 8k low pass filter.

		// Any other rate leaves the coefficient arrays null, and Analyze fails on its first
		// window.
		switch (SampleRate)
		{
			case 44100:
				YuleCoefs = EqLoudness_44k;
				HPCoefs = HP_150_44k;
				LP = LP_8k_44k;
				break;

			case 16000:
				YuleCoefs = EqLoudness_16k;
				HPCoefs = HP_150_16k;
				DoLP = false;
				break;

			case 48000:
				YuleCoefs = EqLoudness_48k;
				HPCoefs = HP_150_48k;
				LP = LP_8k_48k;
				break;
		}

		// Matches the caller's input array: 10 history slots plus one window, indexed the same way
		// as the samples.
		YuleTmp = new double[10 + NumSamplesPerWindow];

		// Number of windows that fit in dBWindow seconds, plus one. A 480-sample window at 48000
		// Hz gives 0.75/0.01+1 = 76 entries, so Q95Idx = (int)(76*0.95) = 72.
		double idealQ = dBWindow / (NumSamplesPerWindow / (double)SampleRate) + 1;

		MSQueue = new double[(int)idealQ];
		SortedQ = new double[(int)idealQ];

		Q95Idx = (int)(idealQ * 0.95);
	}

	/// <summary>
	/// Returns the number of bytes written to OutBuffer, or 0 when the window is squelched and
	/// nothing should be sent. Ofs must be at least 10, because Analyze reads the ten samples
	/// before it.
	/// </summary>
	internal int Process(short[] InBuffer, int Ofs, byte[] OutBuffer)
	{
		int InLen = InBuffer.Length;

		double Gain, MaxGain;
		double UseGain;
			
		if (!AutoGain)
		{
			UseGain = 1;
		} else
		{
			Gain = Analyze(InBuffer, Ofs, out MaxGain);
			if (Gain < CutOff_dB)
			{
				// Squelch
				UseGain = 0;
			}
			else if (Gain < LowGain_dB + 4)
			{
				// The exponent grows with the gap between the target and the measured level, so a
				// quiet window gets a factor above 1 and a loud one a factor below 1.
				UseGain = Math.Exp((LowGain_dB - Gain) * db2log);
				LowCount += UseGain - 1;
			} else
			{
				UseGain = Math.Exp((TgtGain_dB - Gain) * db2log);
				HiCount += UseGain - 1;
			}
			// Blends a sent window's gain with the previous window's to avoid abrupt jumps, then
			// caps it so that the loudest raw sample cannot clip. A squelched window stays at 0.
			if (UseGain != 0)
				UseGain = 0.4 * UseGain + 0.6 * PrevGain;
			// MaxGain comes from Analyze, and an all-zero window yields 0, so it ends up
			// squelched. Example: with PrevGain 1 and a new gain of 2, blending gives 1.4; a peak
			// of 16380 gives MaxGain 2, so 1.4 passes unchanged.
			if (UseGain > MaxGain)
				UseGain = MaxGain;
			PrevGain = UseGain;
		}

		if (UseGain == 0)
		{
			Squelched++;
			return 0;
		}
		int OutLen = OutBuffer.Length;
		// Starting at Ofs makes the first input sample always emitted. After that, only sample
		// I >= NextOut/1024 is kept, which decimates toward 16 kHz.
		int NextOut = Ofs * 1024;
		int Out = 0;
		for (int I = Ofs; (Out < OutLen) && (I < InLen); I++)
		{
			short Value = InBuffer[I];
			double UseValue = Value;

			UseValue *= UseGain;

			if (DoLP)
			{
				double Temp2 = (UseValue + DS_I_2) * LP[0] + DS_I_1 * LP[1];

				DS_I_2 = DS_I_1;
				DS_I_1 = UseValue;

				UseValue = Temp2 - DS_O_1 * LP[2] - DS_O_2 * LP[3];

				DS_O_2 = DS_O_1;
				DS_O_1 = UseValue;

				// Example with Ofs 10: NextOut starts at 10240, so I=10 is kept and NextOut
				// becomes 13219. At I=11, NewI is 12, so the sample is skipped, and I=12 is kept.
				// The filter still runs on skipped samples, so its state stays continuous.
				int NewI = NextOut / 1024;
				if (I < NewI)
				{
					continue;
				}
				NextOut += InInc;
			}

			// The low-pass can overshoot full scale, with or without the gain cap, so the value is clamped.
			if (UseValue < -32767)
				Value = -32767;
			else if (UseValue > short.MaxValue)
				Value = short.MaxValue;
			else
				Value = (short)(UseValue);

			// Two bytes per sample, low byte first; the loop ends once Out reaches OutLen.
			OutBuffer[Out++] = (byte)(Value & 255);
			OutBuffer[Out++] = (byte)(((ushort)Value >> 8) & 255);
		}

		return Out;
	}

	static double[] EqLoudness_48k = new[]{
		0.038575994352, -0.02160367184185, -0.00123395316851,
		-9.291677959e-05, -0.01655260341619, 0.02161526843274,
		-0.02074045215285, 0.00594298065125, 0.00306428023191,
		0.00012025322027, 0.00288463683916,
		-3.84664617118067, 7.81501653005538, -11.34170355132042,
		13.05504219327545, -12.28759895145294, 9.4829380631979,
		-5.87257861775999, 2.75465861874613, -0.86984376593551,
		0.13919314567432
		};

	static double[] EqLoudness_44k = new[] {
		0.0541865640643, -0.02911007808948, -0.00848709379851, -0.00851165645469, -0.00834990904936, 0.02245293253339,
		-0.02596338512915, 0.01624864962975, -0.00240879051584, 0.00674613682247, -0.00187763777362,
		-3.47845948550071, 6.36317777566148, -8.54751527471874, 9.4769360780128, -8.81498681370155, 6.85401540936998,
		-4.39470996079559, 2.19611684890774, -0.75104302451432, 0.13149317958808
		};

	static double[] EqLoudness_16k = new[]{0.4491525660845,	-0.14351757464547,	-0.22784394429749,	-0.0141914010055,	0.04078262797139,	-0.12398163381748,	0.04097565135648,	0.10478503600251,	-0.01863887810927,	-0.03193428438915,	0.00541907748707,
		-0.62820619233671,	0.29661783706367,	-0.372563729424,	0.00213767857124,	-0.42029820170917,	0.22199650564824,	0.00613424350682,	0.06747620744683,	0.05784820375801,	0.03222754072173,};

	static double[] HP_150_48k = new[] {0.98621192462708, -1.97242384925416, -1.97223372919527, 0.97261396931306};
	static double[] HP_150_44k = new[] {0.98500175787242, -1.97000351574484, -1.96977855582618, 0.9702284756635};
	static double[] HP_150_16k = new[] {0.84706750027756, -1.69413500055512, -1.67060827437254, 0.71766172673769};

	internal static double[] LP_1k_48k = new[] { 0.0477491435862, 0.09549828717239, -1.29386825007216, 0.48486482441695 };
	internal static double[] LP_1k_44k = new[] { 0.05485883893341, 0.10971767786681, -1.23695794433089, 0.45639330006451 };
	internal static double[] LP_1k_16k = new[] { 0.22951220191084, 0.45902440382169, -0.26606610449551, 0.18411491213889 };

	internal static double[] LP_8k_48k = new[] { 0.55559493004482, 1.11118986008964, 0.90284176132283, 0.31953795885644 };
	internal static double[] LP_8k_44k = new[] { 0.58688839747812, 1.17377679495624, 0.99513760914085, 0.35241598077163 };

	/// <summary>
	/// Returns a level in dB for Samples[Ofs..end]. Through MaxGain it also gives the largest
	/// factor that keeps the window's peak at or under 32760. It reads Samples[Ofs-10..Ofs-1] as
	/// history, so Ofs must be at least 10 and Samples as long as YuleTmp.
	/// </summary>
	internal double Analyze(short[] Samples, int Ofs, out double MaxGain)
	{
		int SampleLen = Samples.Length - Ofs;
		int InLen = Samples.Length;
		int MaxSample = 0;
		double TotalMS = 0;

		int i;

		for (i = Ofs; i < InLen; i++)
		{
			int iH0;
			double fIn1;
			int BufIndex;
			int BufMax;

			iH0 = Samples[i];
			fIn1 = iH0;

			/* Find maximum amplitude of unfiltered data for possible clipping */
			/* ------------------------------------------------------------- */

			if (iH0 > MaxSample)
				MaxSample = iH0;

			if (-iH0 > MaxSample)
				MaxSample = -iH0;

			/* ------------------------------------------------------------- */

			/* Filtering for loudness. (Yulewalk Filter: IIR) */
			fIn1 *= YuleCoefs[0];

			// Feed-forward taps use the raw samples before i. For the first samples of a window,
			// these are the history slots the caller filled from the previous window.
			BufIndex = i - 1;
			for (BufMax = 1; BufMax < 11; BufMax++)
			{
				fIn1 += Samples[BufIndex] * YuleCoefs[BufMax];
				BufIndex--;
			}

			// Feedback taps use earlier filter outputs, which YuleTmp stores at the same indices
			// as the samples.
			BufIndex = i - 1;
			for (BufMax = 11; BufMax < 21; BufMax++)
			{
				fIn1 -= YuleTmp[BufIndex] * YuleCoefs[BufMax];
				BufIndex--;
			}
			YuleTmp[i] = fIn1;

			/* Filtering for loudness. (HighPass Filter: IIR) */
			{
				double fTemp, fOut1;
				fTemp = (fIn1 + GA_I_2) * HPCoefs[0] + GA_I_1 * HPCoefs[1];
				GA_I_2 = GA_I_1;
				GA_I_1 = fIn1;

				fOut1 = fTemp - GA_O_1 * HPCoefs[2] - GA_O_2 * HPCoefs[3];
				GA_O_2 = GA_O_1;
				GA_O_1 = fOut1;

				TotalMS += fOut1 * fOut1;
			}

		}

		// Moves the last ten outputs to the front, mirroring how the caller shifts its input, so
		// the next window's feedback taps find them.
		for (i = 0; i < 10; i++)
		{
			YuleTmp[i] = YuleTmp[YuleTmp.Length - 10 + i];
		}
		/* ---------------------------------------------------------------- */

		if (MaxSample == 0)
		{
			MaxGain = 0;
		} else {
			MaxGain = 32760.0 / MaxSample;
		}

		// The mean covers only the window's own samples, not the history slots.
		double MeanMS = TotalMS / SampleLen;

		MSQueue[QIdx++] = MeanMS;
		if (QIdx >= MSQueue.Length)
			QIdx = 0;

		// The queue starts as zeros, so early on the percentile entry is 0 and the loop below
		// walks up to the largest stored values.
		Array.Copy(MSQueue, SortedQ, MSQueue.Length);
		Array.Sort(SortedQ);

		// If the 95th-percentile mean square is under 400, higher entries are tried in turn until
		// one reaches 400 or the queue ends.
		double Level = SortedQ[Q95Idx];
		for (int k = Q95Idx + 1; (Level < 400) && (k < SortedQ.Length); k++)
		{
			Level = SortedQ[k];
		}

		// A window under 0.4 of the queue's level and under 12800 is measured by its own mean
		// square instead of by the louder recent windows.
		if ((MeanMS < Level * 0.4) && ( MeanMS < 12800))
		{
			Level = MeanMS;
		}

		// double.Epsilon keeps the logarithm finite when Level is 0.
		return 10.0 * Math.Log10(Level * 0.5 + double.Epsilon);
	}
}

/*
 * Encodes the Ed preset time as three 16-bit parameter words. Each double constructor repeats the
 * same MathHelpers.RoundAndScale<ulong> call with identical constants and keeps only its own slice
 * of the result: bits 0–15, 16–31 or 32–47, with anything above bit 47 dropped. The three items
 * are computed independently, so all three must receive the same presetTime_s, as
 * ParameterListBuilder_Ed does.
 */
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Ed;
using NORVOLOR.Mustang.Acquisition.CommonData.Saturn.Helpers;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.ParameterList.Ed
{
    internal sealed class ParameterListItem_Ed_PresetTimeHighWord : ParameterListItem
    {
        public ParameterListItem_Ed_PresetTimeHighWord(): base(ParameterId_Ed.PresetTime_HighWord, 0)
        {
        }

        public ParameterListItem_Ed_PresetTimeHighWord(uint value) : base(ParameterId_Ed.PresetTime_HighWord, GetDataValue(value))
        {
        }

        public ParameterListItem_Ed_PresetTimeHighWord(double presetTime_s) : base(ParameterId_Ed.PresetTime_HighWord)
        {
            // These two constants are repeated in the low and middle word constructors. Changing
            // one without the others would encode a single time inconsistently across the three
            // words.
            var lsbScaling = 2.5e-8;
            var q = 4e+7;

            var countsDivQ = MathHelpers.RoundAndScale<ulong>(presetTime_s, lsbScaling, q);

            // Worked example: if countsDivQ is 0x0001_2345_6789, this yields 0x0001, the middle
            // word yields 0x2345 and the low word yields 0x6789.
            var presetTimeHighWord = (ushort)((countsDivQ & 0x0000FFFF00000000) >> 32);

            this.SetDataValue(presetTimeHighWord);
        }
        
        public override string ToString()
        {
            return string.Format("Ed preset time (high word), value: 0x{0:X4} ({1})", this.Data, this.ToStringSimple());
        }
    }

    internal sealed class ParameterListItem_Ed_PresetTimeLowWord : ParameterListItem
    {
        /// <summary>
        /// The parameterless defaults are 0x8400 here, 0x17D7 for the middle word and 0 for the
        /// high word.
        /// </summary>
        public ParameterListItem_Ed_PresetTimeLowWord(): base(ParameterId_Ed.PresetTime_LowWord, 0x8400)
        {
        }

        public ParameterListItem_Ed_PresetTimeLowWord(uint value) : base(ParameterId_Ed.PresetTime_LowWord, GetDataValue(value))
        {
        }
        
        public ParameterListItem_Ed_PresetTimeLowWord(double presetTime_s) : base(ParameterId_Ed.PresetTime_LowWord)
        {
            var lsbScaling = 2.5e-8;
            var q = 4e+7;

            var countsDivQ = MathHelpers.RoundAndScale<ulong>(presetTime_s, lsbScaling, q);

            // The mask keeps the lowest 16 bits, so the ushort cast loses nothing.
            var presetTimeLowWord = (ushort)(countsDivQ & 0x000000000000FFFF);

            this.SetDataValue(presetTimeLowWord);
        }
        
        public override string ToString()
        {
            return $"Ed preset time (low word), value: 0x{this.Data:X4} ({ToStringSimple()})";
        }
    }

    internal sealed class ParameterListItem_Ed_PresetTimeMiddleWord : ParameterListItem
    {
        public ParameterListItem_Ed_PresetTimeMiddleWord(): base(ParameterId_Ed.PresetTime_MiddleWord, 0x17D7)
        {
        }

        public ParameterListItem_Ed_PresetTimeMiddleWord(uint value) : base(ParameterId_Ed.PresetTime_MiddleWord, GetDataValue(value))
        {
        }

        public ParameterListItem_Ed_PresetTimeMiddleWord(double presetTime_s) : base(ParameterId_Ed.PresetTime_MiddleWord)
        {
            var lsbScaling = 2.5e-8;
            var q = 4e+7;

            var countsDivQ = MathHelpers.RoundAndScale<ulong>(presetTime_s, lsbScaling, q);

            // Masks bits 16–31 and shifts them down; for example, 0x12345678 gives 0x1234.
            var presetTimeMiddleWord = (ushort)((countsDivQ & 0x00000000FFFF0000) >> 16);

            this.SetDataValue(presetTimeMiddleWord);
        }

        public override string ToString()
        {
            return string.Format("Ed preset time (middle word), value: 0x{0:X4} ({1})", this.Data, this.ToStringSimple());
        }
    }
}

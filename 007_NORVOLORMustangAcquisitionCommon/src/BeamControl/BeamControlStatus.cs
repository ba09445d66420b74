using System.Runtime.Serialization;
using System.Text;

namespace NORVOLOR.Mustang.Acquisition.CommonData.Saturn.BeamControl
{
    /// <summary>
    /// Beam Control status encapsulating a set of status flags.
    /// </summary>
    [DataContract(Name = "BeamControlStatus", Namespace = "http://scanlab.example/saturn/common/beamcontrol")]
    public class BeamControlStatus
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="BeamControlStatus"/> class.
        /// </summary>
        /// <param name="chordHalt">chord halt condition occurred </param>
        /// <param name="externalSyncSignalDetected">external synchronization signal detected </param>
        /// <param name="fieldAcquiring">field is acquiring between chords </param>
        /// <param name="scanningChord">chord is being scanned </param>
        /// <param name="paused">flag to indicate if the scan has been paused.</param>
        /// <param name="pausePending">flag to indicate if the acquilison is going to be paused as soon as possible.</param>
        public BeamControlStatus(bool chordHalt, bool externalSyncSignalDetected, bool fieldAcquiring, bool scanningChord, bool paused, bool pausePending)
        {
            // Each flag is stored as given; no combination is rejected, so e.g. Paused and
            // PausePending may both be true.
            ChordHalt = chordHalt;
            ExternalSyncSignalDetected = externalSyncSignalDetected;
            FieldAcquiring = fieldAcquiring;
            ScanningChord = scanningChord;
            Paused = paused;
            PausePending = pausePending;
        }

        /// <summary>
        /// Gets chord halt condition occurred
        /// </summary>
        [DataMember]
        public bool ChordHalt { get; private set; }

        /// <summary>
        /// Gets the external synchronization signal detected.
        /// </summary>
        [DataMember]
        public bool ExternalSyncSignalDetected { get; private set; }

        /// <summary>
        /// Gets the field is acquiring between chords.
        /// </summary>
        [DataMember]
        public bool FieldAcquiring { get; private set; }

        /// <summary>
        /// Gets chord is being scanned
        /// </summary>
        [DataMember]
        public bool ScanningChord { get; private set; }

        /// <summary>
        /// Gets flag to indicate the acquisition ahs been paused.
        /// </summary>
        [DataMember]
        public bool Paused { get; private set; }

        /// <summary>
        /// Gets flag to indicate that the acquisition is going to be paused as soon as possible.
        /// </summary>
        [DataMember]
        public bool PausePending { get; private set; }

        /// <inheritdoc/>
        public override string ToString()
        {
            // The header has no line break, so the first flag follows it on the same line; every
            // later flag ends with a newline.
            var sb = new StringBuilder("Beam control status...");
            // AppendFormat uses the current culture, unlike the other ToString methods here,
            // though bool output is the same.
            sb.AppendFormat("   Chord halt:                    {0}", ChordHalt); sb.AppendLine();
            sb.AppendFormat("   External sync signal detected: {0}", ExternalSyncSignalDetected); sb.AppendLine();
            sb.AppendFormat("   Field acquiring:               {0}", FieldAcquiring); sb.AppendLine();
            sb.AppendFormat("   Scanning chord:                {0}", ScanningChord); sb.AppendLine();
            sb.AppendFormat("   Paused:                        {0}", Paused); sb.AppendLine();
            sb.AppendFormat("   Pause pending:                 {0}", PausePending); sb.AppendLine();
            return sb.ToString();
        }
    }

}

/*
 * Holds a fixed array of parsed script lines and applies them to a map Sequence: AddLine fills
 * each slot, then ReadScript walks the lines in order and sets the sequence's type, duration,
 * taper and darken fields.
 */
namespace ProjectMage.map.sequence
{
    public class SequenceScript
    {
        private SequenceScriptLine[] line;
        private int curLine;
        private SalmonMaps.map.sequence.Sequence seq;

        public SequenceScript(int lines, SalmonMaps.map.sequence.Sequence seq)
        {
            line = new SequenceScriptLine[lines];
            this.seq = seq;
        }

        /// <summary>
        /// i must be below the count given to the constructor, and every slot needs filling before
        /// ReadScript, which dereferences each entry.
        /// </summary>
        internal void AddLine(int i, string p)
        {
            line[i] = new SequenceScriptLine(p);
        }

        internal void ReadScript()
        {
            if (line.Length == 0)
            {
                return;
            }

            bool go = true;

            while (go)
            {
                // Commands without a case here, such as settrigo, stop and blank lines (-1), are
                // skipped.
                switch (line[curLine].command)
                {
                    case SequenceScriptLine.COMMAND_TAPER:
                        seq.taper = true;
                        break;
                    case SequenceScriptLine.COMMAND_IS_LADDER:
                        seq.sequenceType = 2;
                        break;
                    case SequenceScriptLine.COMMAND_IS_WOOD_DOOR:
                        seq.sequenceType = 1;
                        break;
                    case SequenceScriptLine.COMMAND_IS_STONE_DOOR:
                        seq.sequenceType = 3;
                        break;
                    case SequenceScriptLine.COMMAND_SET_DURATION:
                        // Duration is given in hundredths, so setduration 250 gives 2.5.
                        seq.duration = (float)line[curLine].iParam / 100f;
                        break;
                    case SequenceScriptLine.COMMAND_DARKEN:
                        seq.darken = true;
                        break;
                }

                curLine++;

                if (curLine >= line.Length)
                {
                    break;
                }
            }
        }
    }
}

using System.Collections.Generic;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// How a command is written on the logger's command line
    /// </summary>
    public enum CommandFormat
    {
        Text
    }

    /// <summary>
    /// A command for a logger: one line "prefix+MNEMONIC area arguments"; the logger answers with the line, its
    /// reply lines and OK or ERR
    /// </summary>
    public abstract class DeltaCommand
    {
        protected DeltaCommand(string prefix, string area)
        {
            Prefix = prefix;
            Area = area;
        }

        public string Prefix { get; private set; }

        public string Area { get; private set; }

        protected abstract string Mnemonic { get; }

        protected virtual string Arguments
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// The line the command sends
        /// </summary>
        public string ToString(CommandFormat format)
        {
            string line = Prefix + Mnemonic;
            if (Area.Length > 0)
            {
                line += " " + Area;
            }
            if (Arguments.Length > 0)
            {
                line += " " + Arguments;
            }
            return line;
        }

        public override string ToString()
        {
            return ToString(default(CommandFormat));
        }

        /// <summary>
        /// Fills the command's reply fields from the lines between the command line and the status
        /// </summary>
        protected internal virtual void ReadReply(IList<string> lines)
        {
        }
    }
}

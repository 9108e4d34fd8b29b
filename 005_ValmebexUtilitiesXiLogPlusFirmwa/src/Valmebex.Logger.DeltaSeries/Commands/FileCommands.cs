using System;
using System.Collections.Generic;
using System.Globalization;
using Valmebex.Logger.DeltaSeries.Additions;
using Valmebex.Logger.DeltaSeries.Fields;

namespace Valmebex.Logger.DeltaSeries.Commands
{
    /// <summary>
    /// A command on one file of the logger's file store, named by FilePath
    /// </summary>
    public abstract class FileCommand : DeltaCommand
    {
        public readonly DeltaField<string> FilePath = new DeltaField<string>("FilePath");

        protected FileCommand(string prefix, string area)
            : base(prefix, area)
        {
        }

        protected override string Arguments
        {
            get { return FilePath.Value ?? string.Empty; }
        }
    }

    /// <summary>
    /// Deletes FilePath from the logger's file store
    /// </summary>
    public class FileDelete : FileCommand
    {
        public FileDelete(string prefix, string area)
            : base(prefix, area)
        {
        }

        protected override string Mnemonic
        {
            get { return "FDEL"; }
        }
    }

    /// <summary>
    /// Writes a file to the logger's file store: the raw bytes that follow the line, up to the first 0 byte, are its
    /// content, and a lone 0 byte ends it
    /// </summary>
    public class FileWrite : FileCommand
    {
        public FileWrite(string prefix, string area, string path)
            : base(prefix, area)
        {
            FilePath.Value = path;
        }

        protected override string Mnemonic
        {
            get { return "FWRITE"; }
        }
    }

    /// <summary>
    /// Lists the logger's file store: one "name,size" reply line a file
    /// </summary>
    public class ListDirectory : DeltaCommand
    {
        public readonly List<DeltaContents> Contents = new List<DeltaContents>();

        public ListDirectory(string prefix, string area)
            : base(prefix, area)
        {
        }

        protected override string Mnemonic
        {
            get { return "FLIST"; }
        }

        protected internal override void ReadReply(IList<string> lines)
        {
            Contents.Clear();
            foreach (string line in lines)
            {
                int comma = line.LastIndexOf(',');
                if (comma > 0)
                {
                    Contents.Add(new DeltaContents(line.Substring(0, comma), long.Parse(line.Substring(comma + 1), CultureInfo.InvariantCulture)));
                }
            }
        }
    }

    /// <summary>
    /// Sets the logger's clock to LoggerDate's date and LoggerTime's time
    /// </summary>
    public class DateAndTime : DeltaCommand
    {
        public readonly DeltaField<DateTime> LoggerDate = new DeltaField<DateTime>("LoggerDate");
        public readonly DeltaField<DateTime> LoggerTime = new DeltaField<DateTime>("LoggerTime");

        public DateAndTime(string prefix, string area)
            : base(prefix, area)
        {
        }

        protected override string Mnemonic
        {
            get { return "DT"; }
        }

        protected override string Arguments
        {
            get
            {
                return LoggerDate.Value.ToString("dd/MM/yyyy", CultureInfo.InvariantCulture) + " " +
                       LoggerTime.Value.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
            }
        }
    }

    /// <summary>
    /// Restarts the logger, which then drops off USB and comes back running its application
    /// </summary>
    public class Restart : DeltaCommand
    {
        public Restart()
            : base("#", string.Empty)
        {
        }

        protected override string Mnemonic
        {
            get { return "RESTART"; }
        }
    }

    /// <summary>
    /// Reads the logger's name and information
    /// </summary>
    public class ReadInformation : DeltaCommand
    {
        public readonly NameSection Name = new NameSection();
        public readonly InformationSection LoggerInformation = new InformationSection();

        public ReadInformation(string prefix, string area)
            : base(prefix, area)
        {
        }

        protected override string Mnemonic
        {
            get { return "INFO"; }
        }

        protected internal override void ReadReply(IList<string> lines)
        {
            DeltaFields.Fill(Name.Fields, lines);
            DeltaFields.Fill(LoggerInformation.Fields, lines);
        }
    }
}

// Stand-in for Windows Media Encoder, the host program whose COM server WMEncoderApp the recorder drives. There is no
// COM here, so this is compiled into WonderPrez.exe in its place. It keeps the encoder's state, source groups and
// profiles for real and writes a recording file that says what was configured; it encodes no video.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Microsoft.Win32;

namespace WMEncoderLib
{
    public class WMEncoderApp
    {
        private readonly WMEncoder _encoder = new WMEncoder();

        public IWMEncoder Encoder
        {
            get { return _encoder; }
        }
    }

    public class WMEncoder : IWMEncoder
    {
        private readonly SourceGroupCollection _sourceGroups = new SourceGroupCollection();
        private readonly EncFile _file = new EncFile();
        private WMENC_ENCODER_STATE _runState = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;

        public IWMEncSourceGroupCollection SourceGroupCollection { get { return _sourceGroups; } }
        public IWMEncFile File { get { return _file; } }
        public IWMEncProfileCollection ProfileCollection { get { return new ProfileCollection(); } }
        public WMENC_ENCODER_STATE RunState { get { return _runState; } }

        /// <summary>An encoder can only prepare a source group that has a profile.</summary>
        public void PrepareToEncode(bool bPrepare)
        {
            if (bPrepare && _sourceGroups.Groups.TrueForAll(g => g.Profile == null))
                throw new InvalidOperationException("No source group has a profile.");
        }

        /// <summary>From STOPPED a new recording is written to File.LocalFileName; from PAUSED it goes on.</summary>
        public void Start()
        {
            if (_runState == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED)
            {
                var lines = new List<string>();
                foreach (var group in _sourceGroups.Groups)
                {
                    lines.Add("Profile: " + (group.Profile == null ? "" : group.Profile.Name));
                    foreach (var source in group.Sources)
                        lines.Add(source.Type + ": " + source.Input + " (" + source.Scheme + ")");
                }
                System.IO.File.WriteAllLines(_file.LocalFileName, lines);
            }
            _runState = WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING;
        }

        public void Pause()
        {
            if (_runState == WMENC_ENCODER_STATE.WMENC_ENCODER_RUNNING)
                _runState = WMENC_ENCODER_STATE.WMENC_ENCODER_PAUSED;
        }

        public void Stop()
        {
            if (_runState == WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED) return;
            System.IO.File.AppendAllText(_file.LocalFileName, "Stopped" + Environment.NewLine);
            _runState = WMENC_ENCODER_STATE.WMENC_ENCODER_STOPPED;
        }
    }

    public class EncFile : IWMEncFile
    {
        public string LocalFileName { get; set; }
    }

    public class SourceGroupCollection : IWMEncSourceGroupCollection
    {
        public readonly List<SourceGroup> Groups = new List<SourceGroup>();

        public IWMEncSourceGroup Add(string bstrName)
        {
            var group = new SourceGroup();
            Groups.Add(group);
            return group;
        }

        public IEnumerator GetEnumerator()
        {
            return Groups.GetEnumerator();
        }
    }

    public class SourceGroup : IWMEncSourceGroup
    {
        public readonly List<Source> Sources = new List<Source>();

        public IWMEncProfile Profile { get; private set; }

        public IWMEncSource AddSource(WMENC_SOURCE_TYPE enumType)
        {
            var source = enumType == WMENC_SOURCE_TYPE.WMENC_VIDEO ? new VideoSource() : new Source();
            source.Type = enumType;
            Sources.Add(source);
            return source;
        }

        public void set_Profile(object ppProfile)
        {
            Profile = (IWMEncProfile)ppProfile;
        }
    }

    public class Source : IWMEncSource
    {
        public WMENC_SOURCE_TYPE Type;
        public string Input, Scheme, InitData;

        public void SetInput(string bstrInput, string bstrScheme, string bstrInitData)
        {
            Input = bstrInput;
            Scheme = bstrScheme;
            InitData = bstrInitData;
        }
    }

    public class VideoSource : Source, IWMEncVideoSource2
    {
    }

    public class Profile : IWMEncProfile
    {
        public string Name { get; set; }
    }

    /// <summary>
    /// The built-in screen profile, then each .prx file in the Profiles folder beside the registered wmenc.exe, under the
    /// name written in the file.
    /// </summary>
    public class ProfileCollection : IWMEncProfileCollection
    {
        private readonly List<Profile> _profiles = new List<Profile> { new Profile { Name = "Screen Video/Audio High (CBR)" } };

        public ProfileCollection()
        {
            var appPath = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\App Paths\wmenc.exe");
            if (appPath == null) return;
            var profileDir = Path.Combine(Path.GetDirectoryName((string)appPath.GetValue("")), "Profiles");
            if (!Directory.Exists(profileDir)) return;
            foreach (var prx in Directory.GetFiles(profileDir, "*.prx"))
            {
                var doc = new XmlDocument();
                doc.Load(prx);
                _profiles.Add(new Profile { Name = doc.DocumentElement.GetAttribute("name") });
            }
        }

        public int Count { get { return _profiles.Count; } }

        public IWMEncProfile Item(int lIndex)
        {
            return _profiles[lIndex];
        }
    }
}

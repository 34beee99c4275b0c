/*
 * Wraps one native decoder in a lazily made shared instance, with the sync lock guarding the
 * decoder, utterance counter and flags between the main thread and one listening thread. Setup
 * must run first: it frees any old decoder and builds a new one with the model's grammar as its
 * search. StartListening opens an utterance and starts the listening thread only if none runs.
 * Stop clears isRecognizing so that thread exits on its next pass, then ends the utterance and
 * reads the final hypothesis.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Phone;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Voice commands, recognised by the PocketSphinx library (Debian's libpocketsphinx3) with a
/// model from /usr/share/pocketsphinx/model and the command grammar Resources/VoiceCommands-MODEL.
/// While listening, each sound the phone's microphone hears is decoded into the open utterance; a
/// hypothesis raises onParticalResult on the main thread, and Stop ends the utterance and raises
/// onResult with the final hypothesis.
/// </summary>
public class PocketSphinx
{
    private static PocketSphinx instance;

    public static PocketSphinx Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new PocketSphinx();
            }
            return instance;
        }
    }

    public UnityEvent<string> onParticalResult = new UnityEvent<string>();
    public UnityEvent<string> onResult = new UnityEvent<string>();

    public bool isRecognizing { get; private set; }

    const string ModelRoot = "/usr/share/pocketsphinx/model";
    const string Lib = "libpocketsphinx.so.3";
    const string BaseLib = "libsphinxbase.so.3";

    [DllImport(Lib)] static extern IntPtr ps_args();
    [DllImport(BaseLib)] static extern IntPtr cmd_ln_parse_r(IntPtr config, IntPtr defn, int argc, string[] argv, int strict);
    [DllImport(Lib)] static extern IntPtr ps_init(IntPtr config);
    [DllImport(Lib)] static extern int ps_free(IntPtr ps);
    [DllImport(Lib)] static extern int ps_set_jsgf_string(IntPtr ps, string name, string jsgf);
    [DllImport(Lib)] static extern int ps_set_search(IntPtr ps, string name);
    [DllImport(Lib)] static extern int ps_start_utt(IntPtr ps);
    [DllImport(Lib)] static extern int ps_process_raw(IntPtr ps, short[] data, UIntPtr samples, int noSearch, int fullUtt);
    [DllImport(Lib)] static extern int ps_end_utt(IntPtr ps);
    [DllImport(Lib)] static extern IntPtr ps_get_hyp(IntPtr ps, out int score);

    private readonly object sync = new object();
    private IntPtr decoder;
    private string model;
    // Counts utterances, so that a partial result of an ended one is dropped.
    private int utterance;
    // Whether the listening thread runs; it ends when recognition stops.
    private bool listening;

    public void Setup(string model)
    {
        // The same model with a working decoder keeps that decoder and any utterance in progress.
        if (decoder != IntPtr.Zero && model == this.model)
        {
            return;
        }
        // Stopping before the decoder is freed makes the listening thread exit, so it never feeds
        // a freed decoder.
        Stop();
        lock (sync)
        {
            if (decoder != IntPtr.Zero)
            {
                ps_free(decoder);
                decoder = IntPtr.Zero;
            }
            // The model is stored even if loading fails, so errors name it and a later Setup with
            // it retries, since decoder is still zero.
            this.model = model;
            // "en" is served by the folder en-us, a full name by its own folder.
            string[] dirs = Directory.Exists(ModelRoot) ? Directory.GetDirectories(ModelRoot, model + "*") : new string[0];
            // The folder must be named model exactly or start with model plus a hyphen, so for
            // "en" the folder "en-us" matches but "english" does not.
            string dir = Array.Find(dirs, d => Path.GetFileName(d) == model || Path.GetFileName(d).StartsWith(model + "-"));
            TextAsset commands = Resources.Load<TextAsset>("VoiceCommands-" + model);
            if (dir == null || commands == null)
            {
                Debug.LogError("PocketSphinx: the model " + model + " is missing (" + ModelRoot + "/" + model + ", Resources/VoiceCommands-" + model + "), no voice recognition");
                return;
            }
            // The acoustic model is the first subfolder holding an mdef file; the dictionary is
            // the first .dict file directly in the model folder.
            string hmm = Array.Find(Directory.GetDirectories(dir), d => File.Exists(Path.Combine(d, "mdef")));
            string dict = Directory.GetFiles(dir, "*.dict")[0];
            IntPtr config = cmd_ln_parse_r(IntPtr.Zero, ps_args(), 9,
                new[] { "pocketsphinx", "-hmm", hmm, "-dict", dict, "-remove_noise", "no", "-logfn", "/dev/null" }, 1);
            decoder = ps_init(config);
            // The grammar is registered as the search "commands" and made active, so utterances
            // are matched only against it.
            ps_set_jsgf_string(decoder, "commands", commands.text);
            ps_set_search(decoder, "commands");
            Debug.Log("PocketSphinx: model " + model + " ready (" + hmm + ")");
        }
    }

    public void StartListening()
    {
        if (isRecognizing)
        {
            return;
        }
        if (decoder == IntPtr.Zero)
        {
            Debug.LogError("PocketSphinx: no model " + model + ", not listening");
            return;
        }
        lock (sync)
        {
            // Bumping the counter first marks partial results queued from the previous utterance
            // as stale.
            utterance++;
            ps_start_utt(decoder);
            isRecognizing = true;
            // A thread from an earlier start can still run if Stop and StartListening both came
            // between its passes; the flag keeps a second one from starting.
            if (!listening)
            {
                listening = true;
                Looper.RunInNewThread(Listen);
            }
        }
        Debug.Log("PocketSphinx: listening");
    }

    // The listening thread: decodes what the microphone hears into the open utterance.
    private void Listen()
    {
        string said = null;
        int saidIn = 0;
        while (true)
        {
            // Recording happens outside the lock, so Stop and Setup aren't held up while the
            // microphone is read.
            short[] sound = PhoneNative.RecordMicrophone(100);
            string hyp;
            int current;
            lock (sync)
            {
                if (!isRecognizing)
                {
                    listening = false;
                    return;
                }
                if (sound == null)
                {
                    continue;
                }
                ps_process_raw(decoder, sound, (UIntPtr)sound.Length, 0, 0);
                // Hypothesis and utterance number are read together under the lock, tying the
                // result to its utterance.
                hyp = Hypothesis();
                current = utterance;
            }
            // Posts only when text or utterance differs from the last post: the same words again
            // in one utterance raise nothing, but in a new utterance they do.
            if (!string.IsNullOrEmpty(hyp) && (hyp != said || current != saidIn))
            {
                said = hyp;
                saidIn = current;
                Looper.RunInMainThread(() =>
                {
                    // On the main thread, drops the result if recognition stopped or a new
                    // utterance began since it was queued.
                    if (isRecognizing && utterance == current)
                    {
                        onParticalResult.Invoke(hyp);
                    }
                });
            }
        }
    }

    public void Stop()
    {
        if (!isRecognizing)
        {
            return;
        }
        string hyp;
        lock (sync)
        {
            isRecognizing = false;
            ps_end_utt(decoder);
            hyp = Hypothesis();
        }
        Debug.Log("PocketSphinx: stopped");
        if (!string.IsNullOrEmpty(hyp))
        {
            Debug.Log("PocketSphinx: heard \"" + hyp + "\"");
            // Raised outside the lock on Stop's caller's thread, so a listener can call
            // StartListening again.
            onResult.Invoke(hyp);
        }
    }

    private string Hypothesis()
    {
        int score;
        // PtrToStringAnsi turns a null pointer into null; the score is not used.
        return Marshal.PtrToStringAnsi(ps_get_hyp(decoder, out score));
    }
}

namespace QuareNex.Service
{
  public enum PiezoTonePlayerNote
  {
    C,
    CSharp,
    D,
    DSharp,
    E,
    F,
    FSharp,
    G,
    GSharp,
    A,
    ASharp,
    B
  }

  public interface IPiezoTonePlayer : IService
  {
    void PlayFrequency(int frequency, int milliseconds);

    /// <summary>
    /// Plays the equal-tempered frequency of the note, A in octave 4 being 440 Hz.
    /// </summary>
    void PlayNote(PiezoTonePlayerNote note, int octave, int milliseconds);

    void StopPlaying();
  }
}

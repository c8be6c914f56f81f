// The parts of StringDecryptor that its file names and does not hold. They are written so that it
// compiles, and do no more: the encrypted resource it reads is not in these sources, so the engine
// stops at its first hidden string.
using System;

[Flags]
enum CallerFlags
{
    None = 0,
    Trusted = 1,
    Untrusted = 2,
    Reflection = 4
}

static class Entropy
{
    internal static long Collect()
    {
        return 0;
    }
}

interface IIdentified
{
}

interface IGenerator<T>
{
    T Current();
    void Release();
}

interface ISeedable
{
}

interface IStepper
{
    bool MoveNext();
}

abstract class SequenceBase<T>
{
    internal abstract IGenerator<T> Open();
}

static partial class Sequences
{
    internal sealed partial class Cursor
    {
        internal override IGenerator<int> Open()
        {
            return this;
        }

        public bool MoveNext()
        {
            return false;
        }

        public int Current()
        {
            return current;
        }

        public void Release()
        {
        }
    }
}

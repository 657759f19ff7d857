/*
 * Wraps a native CK_MECHANISM built by CkmUtils.CreateMechanism for one mechanism type and owns
 * its unmanaged parameter memory. Dispose, or the finalizer if Dispose is never called, frees that
 * parameter through Memory.Free and zeroes its length. The _disposed flag makes this happen at
 * most once. After disposal, reading CkMechanism or Type throws ObjectDisposedException.
 */
using System;
using System.Runtime.InteropServices;
using EFaturaContracts.Native; 

namespace EFaturaContracts.Pkcs
{
    [ComVisible(false)]
    public class Mechanism : IDisposable
    {
        private bool _disposed = false;
        private CK_MECHANISM _ckMechanism;

        internal CK_MECHANISM CkMechanism
        {
            get
            {
                if (_disposed)
                    ThowOnDisposed();

                return _ckMechanism;
            }
        }

        public uint Type
        {
            get
            {
                if (_disposed)
                    ThowOnDisposed();

                return _ckMechanism.Mechanism;
            }
        }

        public Mechanism(CKM type)
        {
            _ckMechanism = CkmUtils.CreateMechanism(type);
        }

        private void ThowOnDisposed()
        {
            throw new ObjectDisposedException(this.GetType().FullName);
        }

        public void Dispose()
        {
            Dispose(true);
            // The finalizer is suppressed because the memory has already been freed.
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                Memory.Free(ref _ckMechanism.Parameter);
                _ckMechanism.ParameterLen = 0;
                _disposed = true;
            }
        }

        ~Mechanism()
        {
            Dispose(false);
        }
    }
}

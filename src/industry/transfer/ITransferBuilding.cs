/*
 * Lets a building register and unregister transfers by integer ID, with outgoing and incoming kept
 * apart.
 */
using UnityEngine;
using meldenex.data;

namespace meldenex.industry.transfer {
    public interface ITransferBuilding {
        void AddOutgoingTransfer (int transferID);
        void AddIncomingTransfer (int transferID);
        void RemoveOutgoingTransfer (int transferID);
        void RemoveIncomingTransfer (int transferID);
    }
}

namespace KDTele {
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// TypeIdentifier ties this local enum to the COM type library by its guid and name, so the
    /// runtime treats it as the same type as the one the COM server uses. Renaming the enum or
    /// changing the identifier strings breaks that match.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11bf27d1-42f4-4bae-8730-c162e177d306", "KDTele.TxLineState")]
    [GuidAttribute("4C45EAC1-E0F3-414B-8B2A-1839760DBB00")]
    public enum TxLineState {
        /// <summary>
        /// These numeric values are what the COM server sends. They must stay as shown, since a
        /// renumbered member would be read as a different line state.
        /// </summary>
        lsActivated = 0,
        lsDeactivated = 1,
        lsError = 2,
    }
    
    /// <summary>
    /// Same type-library identity rule as TxLineState. The member values cross the COM boundary as
    /// integers, so none may be renumbered or reused.
    /// </summary>
    [TypeIdentifierAttribute("11bf27d1-42f4-4bae-8730-c162e177d306", "KDTele.TxCallState")]
    [GuidAttribute("FFF5E3E3-8852-4F69-BA65-56D8AFF035A2")]
    public enum TxCallState {
        /// <summary>
        /// There are no calls.
        /// </summary>
        csDisconnected = 0,
        /// <summary>
        /// Connected
        /// </summary>
        csConnected = 1,
        /// <summary>
        /// Proceeding
        /// </summary>
        csProceeding = 2,
        /// <summary>
        /// There is a call in DIALING state
        /// </summary>
        csDialing = 3,
        /// <summary>
        /// Remote party disconnected
        /// </summary>
        csRemotePartyDisconnected = 4,
        /// <summary>
        /// Busy signal
        /// </summary>
        csBusy = 5,
        /// <summary>
        /// There is an incoming call in Offering state
        /// </summary>
        csOffering = 6,
        /// <summary>
        /// There is an incoming call in Offering state
        /// </summary>
        csRing = 7,
        /// <summary>
        /// Error. The driver has not properly process a connectionless call. Returns StationID and LineHandle of the call
        /// </summary>
        csError = 8,
        /// <summary>
        /// Signalling timeout or other error occured.
        /// </summary>
        csOfferedCallDropped = 9,
        /// <summary>
        /// The connection was lost and now is waiting for disconnection confirmation
        /// </summary>
        csWaitingDisconnection = 10,
        /// <summary>
        /// dt_Stutter
        /// </summary>
        csNoDialTone = 11,
        /// <summary>
        /// The driver is detecting a dial tone.
        /// </summary>
        csDialTone = 12,
        /// <summary>
        /// Remote party is hearing ring tone.
        /// </summary>
        csRingBack = 13,
        /// <summary>
        /// The call associated with the specified CallHandle is put on hold.
        /// </summary>
        csOnHold = 14,
        /// <summary>
        /// The call associated with the specified CallHandle is taken off hold.
        /// </summary>
        csUnhold = 15,
        /// <summary>
        /// The call associated with the specified CallHandle has successfully become part of the current conference.
        /// </summary>
        csInConference = 16,
        /// <summary>
        /// The call has left the current conference, as a result of either DropFromConference being called or the remote end initiating a call drop.
        /// </summary>
        csRemovedFromConference = 17,
        /// <summary>
        /// To be used to update "Page Stop State" on application's GUI.
        /// </summary>
        csWaitingForFaxCommand = 18,
    }
    
    /// <summary>
    /// The identifier string is split only for line length and joins into one name. It must equal
    /// the event handler name in the type library, or the event will not bind.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11bf27d1-42f4-4bae-8730-c162e177d306", "KDTele.IKDPhoneEvents_OnLineStateEventH" +
        "andler")]
    public delegate void IKDPhoneEvents_OnLineStateEventHandler([InAttribute()] TxLineState LineState, [InAttribute()] int Param1);
    
    /// <summary>
    /// The parameter order and types must match the COM event signature exactly. Param1 and Param2
    /// have no fixed meaning here, and what they carry depends on CallState.
    /// </summary>
    [System.Runtime.InteropServices.TypeIdentifierAttribute("11bf27d1-42f4-4bae-8730-c162e177d306", "KDTele.IKDPhoneEvents_OnCallStateEventHan" +
        "dler")]
    public delegate void IKDPhoneEvents_OnCallStateEventHandler([InAttribute()] TxCallState CallState, [InAttribute()] int Param1, [InAttribute()] int Param2, [InAttribute()] int CallHandle);
}

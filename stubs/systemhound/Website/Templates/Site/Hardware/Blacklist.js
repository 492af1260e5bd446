// Blacklisted machines: one BlackList("{GUID}"); a line.

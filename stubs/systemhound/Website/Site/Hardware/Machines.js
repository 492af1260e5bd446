// Stand-in site data: the machines the site builder found.
Machine("5D8C2A4E-3B71-4F0A-9C6E-1A2B3C4D5E01", "RECEPTION-PC");
Machine("9E1F7B3C-62D4-4A8B-B5F0-7C8D9E0F1A2B", "ACCOUNTS-PC");

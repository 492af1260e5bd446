// Stand-in site data: the applications the site builder found.
Software("A1B2C3D4-0000-4000-8000-000000000001", "Text Editor", "Utilities", 0);
Software("A1B2C3D4-0000-4000-8000-000000000002", "Office Suite", "Office", 0);
Software("A1B2C3D4-0000-4000-8000-000000000003", "Web Browser", "Internet", 0);

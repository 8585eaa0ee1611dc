// Interop helpers the Blazor components call by name through IJSRuntime ("fenneria.*").
window.fenneria = {
    /** Keeps <html lang> in step with the UI culture, so spell checking and screen readers follow it. */
    setDocumentLanguage(lang) {
        document.documentElement.lang = lang;
    },

    /** Turns a DotNetStreamReference into an object URL, e.g. a PDF for the preview iframe. */
    async createObjectUrl(contentType, streamRef) {
        const buffer = await streamRef.arrayBuffer();
        return URL.createObjectURL(new Blob([buffer], { type: contentType }));
    },

    revokeObjectUrl(url) {
        URL.revokeObjectURL(url);
    },

    /** "dark" and "light" are applied as given; "system" follows the device setting. */
    setTheme(theme) {
        const dark = theme === 'dark' || (theme === 'system' && this.prefersDark());
        if (dark) document.documentElement.setAttribute('data-theme', 'dark');
        else document.documentElement.removeAttribute('data-theme');
        return dark;
    },

    prefersDark() {
        return window.matchMedia('(prefers-color-scheme: dark)').matches;
    }
};

// Loaded by ExampleJsInterop as ./_content/Oblalix.Web.Common/exampleJsInterop.js.
export function showPrompt(message) {
    return window.prompt(message);
}

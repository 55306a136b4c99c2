// Opens the site, which tests/run starts on BASE_URL, in Debian's chromium.
import { chromium } from 'playwright-core';

export const BASE_URL = process.env.BASE_URL || 'http://127.0.0.1:5080';

let browser;

// A new page at path; page.errors collects script errors and failed loads.
export async function openPage(path, contextOptions = {}) {
    if (!browser) {
        browser = await chromium.launch({
            executablePath: '/usr/bin/chromium',
            headless: true,
            args: ['--no-sandbox', '--disable-gpu', '--disable-background-networking', '--disable-component-update',
                '--disable-sync', '--no-first-run']
        });
    }
    const context = await browser.newContext(contextOptions);
    const page = await context.newPage();
    page.errors = [];
    page.on('pageerror', e => page.errors.push(e.message));
    page.on('console', m => { if (m.type() === 'error') page.errors.push(m.text()); });
    await page.goto(BASE_URL + path);
    return page;
}

export async function closeBrowser() {
    if (browser) await browser.close();
    browser = undefined;
}

export async function editorReady(page) {
    await page.waitForSelector('#question.mq-editable-field', { timeout: 60000 });
}

// Puts LaTeX in the editor and presses Go.
export async function solve(page, latex) {
    await editorReady(page);
    await page.evaluate(text => JsFunc.SetInputText(text), latex);
    await page.click('#submit-btn');
    await page.waitForSelector('#stepList .step', { state: 'attached' });
}

// The text of typeset formulas (MathJax keeps a text copy; an overline shows as ―).
export async function mathText(page, selector) {
    return page.$$eval(selector, els => els.map(el => {
        const copy = el.querySelector('mjx-assistive-mml');
        return (copy ? copy.textContent : el.textContent).replace(/\s+/g, '');
    }));
}

// The Output column of the truth table in selector, as a string of T and F.
export async function truthOutputs(page, selector = '#truthtableLocation') {
    return page.$$eval(selector + ' td.true, ' + selector + ' td.false', tds => tds.map(td => td.textContent).join(''));
}

export async function isHidden(page, selector) {
    return page.$eval(selector, el => el.closest('[hidden]') !== null);
}
